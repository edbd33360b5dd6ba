namespace ApplicationEngine
{
    /// <summary>
    /// A form of full time minister. The pastor hierarchy is 
    /// Assistant Parish Pastor
    /// Parish Pastor
    /// Area Pastor
    /// Assistant Provincial Pastor
    /// Provincial Pastor
    /// Zonal coordinator
    /// Regional Pastor
    /// Senior Pastor
    /// General Overseer
    /// </summary>
    public class Pastor : Minister
    {
        /// <summary>
        /// The id goes to the Minister base constructor. level starts as ASSISTANT_PARISH_PASTOR,
        /// the enum's zero value, and church stays null until it is assigned.
        /// </summary>
        public Pastor(string id):base(id)
        { }

        private Level _level;
        private Church _church;

        /// <summary>
        /// Get the level of the pastor
        /// </summary>
        public virtual Level level
        {
            get { return _level; }
            set { _level = value; }
        }

        /// <summary>
        /// Get the church of the pastor.
        /// </summary>
        public virtual Church church
        {
            get { return _church; }
            set { _church = value; }
        }
    }
}
