// Stand-in for ADOX, the COM library that creates an empty Jet/Access database file. Here the file is
// the SQLite database that the Jet stand-in (OleDb.cs) opens.
using System.Data.OleDb;

namespace ADOX
{
    public class Catalog
    {
        /// <summary>Creates the empty database file named by the connection string's Data Source.</summary>
        public object Create(string connectString)
        {
            using (var connection = new OleDbConnection(connectString))
            {
                connection.Open();
                using (var command = new OleDbCommand("PRAGMA user_version = 1", connection))
                    command.ExecuteNonQuery();
            }
            return null;
        }
    }
}
