/*
 * Loads one address row by ID through DBObject and copies its columns into trimmed properties.
 * ToString joins them into a single comma-separated line.
 */
using System;


namespace ApplicationEngine
{
    /// <summary>
    /// Maps rows of the address table created by AccessDatabaseCreator.
    /// </summary>
    public class Address : DBObject
    {
        public string ID { get; set; }
        public int No { get; set; }
        public string Street { get; set; }
        public string Area { get; set; }
        public string Town { get; set; }
        public string BusStop { get; set; }
        public string LGA { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Remark { get; set; }

        private static string _tbName = "address";
        /// <summary>
        /// If no row has this id, _Row is null and every property keeps its default: null strings
        /// and No of 0.
        /// </summary>
        public Address(string id)
            :base(id, Address._tbName)
        {
            if (_Row != null)
            {
                ID = _Row["ID"].ToString().Trim();
                // A NULL No becomes 0. Otherwise the value is cast directly to int, which matches
                // Jet's 32-bit integer column.
                No = _Row["No"] == DBNull.Value ? 0 : (int)_Row["No"];
                Street = _Row["Street"].ToString().Trim();
                Town = _Row["Town"].ToString().Trim();
                BusStop= _Row["BusStop"].ToString().Trim();
                Area = _Row["Area"].ToString().Trim();
                State = _Row["State"].ToString().Trim();
                LGA = _Row["LGA"].ToString().Trim();
                State = _Row["State"].ToString().Trim();
                Country = _Row["Country"].ToString().Trim();
                Phone = _Row["Phone"].ToString().Trim();
                Remark= _Row["Remark"].ToString().Trim();
            }
            else
            { }
        }
        /// <summary>
        /// Omits ID, LGA, Phone and Remark. Empty fields still produce their separators; for
        /// example, only Street set gives "0, Street, , , , , ".
        /// </summary>
        public string ToString(){
            return No + ", " + Street + ", "+ BusStop + ", " + Area + ", " +Town + ", "+ State+ ", "+ Country;
                }
    }//End of class
}//End of namesspace
