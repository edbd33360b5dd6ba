using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Data;
using System.Data.OleDb;


namespace ApplicationEngine
{
    /// <summary>
    /// Reads the table and column schema once at construction, so tables created or dropped later
    /// are not seen by ListTables until a new instance is made.
    /// </summary>
    public class AccessServer
    {
        /// <summary>
        /// Database Factory object
        /// </summary>
        DbProviderFactory factory = DbProviderFactories.GetFactory("System.Data.OleDb");
        /// <summary>
        /// Abstraction of User Tables
        /// </summary>
        private DataTable userTables = null;
        /// <summary>
        /// Abstraction of User column
        /// </summary>
        private DataTable userColumns = null;
        /// <summary>
        /// Class constructor
        /// </summary>
        public AccessServer()
        {
            using (DbConnection cn = factory.CreateConnection())
            {
                // Uses the shared connection string from DBUtility4Access, so it opens the same
                // password-protected database the rest of the layer uses.
                cn.ConnectionString = DBUtility4Access.Str;
                cn.Open();

                // Retreive a list of user tables
                userTables = cn.GetSchema("Tables", new string[4] { null, null, null, "Table" });
                // Retreive a list of user columns
                userColumns = cn.GetSchema("Columns");

                
            }
        }
        /// <summary>
        /// Retrieve all table names in the connected Database
        /// </summary>
        /// <returns></returns>
        public List<string> ListTables()
        {
            List<string> list = new List<string>();
            // Column 2 of the "Tables" schema rows holds TABLE_NAME; the "Table" restriction
            // limits the rows to user tables, leaving out system tables and views.
            for (int i = 0; i < userTables.Rows.Count; i++)
                list.Add(userTables.Rows[i][2].ToString());
            return list;
        }


        /// <summary>
        /// Retrieve all column headers of the current Database
        /// </summary>
        /// <param name="tbName">Name of Table</param>
        /// <returns>List of all column headers</returns>
        public List<string> ListColumns(string tbName)
        {

            List<string> columns = new List<string>();

            using (OleDbConnection oleDbConnection = new OleDbConnection(DBUtility4Access.Str))
            {
                oleDbConnection.Open();
                // Brackets are stripped from the name before it is wrapped in brackets again, so a
                // name cannot close the quoting early; a null tbName throws here.
                OleDbCommand oleDbCommand = new OleDbCommand("select * from [" + tbName.Replace("[", "").Replace("]", "") + "]", oleDbConnection);

                // SchemaOnly returns the column metadata without reading any rows, so this stays
                // cheap even on large tables.
                using (OleDbDataReader oleDbReader = oleDbCommand.ExecuteReader(CommandBehavior.SchemaOnly))
                {
                    DataTable schemaTable = oleDbReader.GetSchemaTable();
                    DataColumn columnNames = schemaTable.Columns["ColumnName"];

                    foreach (DataRow rowcolumn in schemaTable.Rows)
                        columns.Add(rowcolumn[columnNames].ToString());
                }
            }

            // Columns come back in table order; an unknown table makes ExecuteReader throw rather
            // than return an empty list.
            return columns;

        }//end of list columns

    }//End of class
}//End of namesspace
