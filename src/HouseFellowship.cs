using System;

namespace ApplicationEngine
{
    public class HouseFellowship : Group
    {
        static string _tbName = "cell";
        /// <summary>
        /// Loads from the cell table. The trimmed Address and Host columns become Place and Host;
        /// with no row both stay null.
        /// </summary>
        public HouseFellowship(string id) : base(id, _tbName)
        {
            if (_Row == null) return;
            this.Place = new Address(_Row["Address"].ToString().Trim());
            this.Host = new Member(_Row["Host"].ToString().Trim());
        }
        public virtual Member Host { get; set; }
        public virtual Address Place { get; set; }
    }
}
