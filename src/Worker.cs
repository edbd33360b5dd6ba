/*
 * Worker adds a Dept string array to Member; Minister adds Roles to Worker.
 */
namespace ApplicationEngine
{
    public class Worker : Member
    {
        public Worker(string id) : base(id) { }
        public virtual string[] Dept { get; set; }
    }

    public class Minister : Worker
    {
        public Minister(string id) : base(id) { }
        public virtual object[] Roles { get; set; }
    }
}
