/*
 * Member is a Person loaded by id, with a settable tithe card.
 */
namespace ApplicationEngine
{
    public class Member : Person
    {
        public Member(string id) : base(id) { }
        public virtual TitheCard TitheCard { get; set; }
    }
}
