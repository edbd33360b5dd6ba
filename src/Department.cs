/*
 * Department is a Group over the dept table, keeping the trimmed id.
 */
namespace ApplicationEngine
{
    public class Department : Group
    {
        static string _tbName = "dept";
        public Department(string id) : base(id, _tbName) { ID = id.Trim(); }
    }
}
