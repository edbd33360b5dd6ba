/*
 * Offering is a plain record tying an amount and remark to a meeting and a template.
 */
namespace ApplicationEngine
{
    public class Offering
    {
        public virtual OfferingTemplate Template { get; set; }
        public virtual Meeting meeting { get; set; }
        public virtual decimal Amount { get; set; }
        public virtual string Remark { get; set; }
    }
}
