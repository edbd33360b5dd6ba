using System.Linq;
using System.Data;

namespace ApplicationEngine
{
    /// <summary>
    /// Base class for DBObjects derived from a data store
    /// </summary>
    public class DBObject  
    {       
        /// <summary>
        /// This parameterised constructor creates an instance of DB object   
        /// </summary>
        /// <param name="id"></param>
        /// <param name="tbName"></param>
        /// <param name="PKColumn"></param>
        protected DBObject(string id, string tbName, string PKColumn = "ID")
        {
            // The row is null when no record matches the key; subclasses test _Row before reading
            // it.
            _Row = AppVariable.dbUtil.RetrieveRow(tbName, PKColumn, id);//load the row
            // _Table is static, so every DBObject subclass shares one field, and the table loaded
            // last replaces it for all of them.
            _Table = AppVariable.dbUtil.SelectTable(tbName);
        }
        protected DBObject(){}
        protected DBObject(string tbName)
        {
            _Table = AppVariable.dbUtil.SelectTable(tbName);
        }    
        protected DataRow _Row;
        protected static DataTable _Table;



    }//End of class
}//End of namespace
