/*
 * Runs the read, write, ID and settings operations against DBUtility on SQL Server. The static
 * constructor runs once before any test in this class: it prepares through Database.Ready() and
 * creates the appOwner settings table and a giver table with text, date, money, int and image
 * columns. Here savedMsg and updateMsg are static members of DBUtility rather than instance
 * fields.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using Xunit;

namespace ApplicationEngine.Tests
{
    /// <summary>Reads, writes, IDs and settings through DBUtility, on the SQL Server stand-in.</summary>
    public class SqlServerTests
    {
        private readonly DBUtility db = new DBUtility();

        static SqlServerTests()
        {
            Database.Ready();
            var db = new DBUtility();
            // CreateTable returns false when the table already exists, so a rerun continues
            // without error.
            db.CreateTable("CREATE TABLE appOwner (Datakey varchar(40) NOT NULL PRIMARY KEY, Value varchar(150) NOT NULL)");
            db.CreateTable("CREATE TABLE giver (ID varchar(10) NOT NULL PRIMARY KEY, Name nvarchar(50) NULL, " +
                           "Joined datetime NULL, Dues money NULL, Visits int NULL, Photo image NULL)");
        }

        [Fact]
        public void ReadsAndWritesRecords()
        {
            // Column types are kept: Dues reads back as 12.5m, and Visits reads back as the int 4
            // even though the update passes the text 4.
            Assert.Equal(DBUtility.savedMsg, db.SaveNewRow("giver", new HybridDictionary { ["ID"] = "G1", ["Name"] = "Ada", ["Dues"] = 12.5m, ["Visits"] = 3 }));
            // The apostrophe in the new name must be stored and read back unchanged.
            Assert.Equal(DBUtility.updateMsg, db.UpdateRow("giver", new HybridDictionary { ["Name"] = "Ada O'Neil" }, new[] { "ID" }, new[] { "G1" }));
            Assert.Equal(DBUtility.updateMsg, db.UpdateRow("giver", "Visits", "4", "ID", "G1"));

            var table = new DataTable();
            table.Columns.Add("ID");
            table.Columns.Add("Name");
            table.Rows.Add("G2", "Bola");
            Assert.Equal(DBUtility.savedMsg, db.SaveNewTable("giver", table));
            table.Rows.Clear();
            table.Rows.Add("G2", "Bola B");
            table.Rows.Add("G3", "Chi");
            // G2 is updated and G3 inserted, the same pattern as the Access test.
            Assert.True(db.UpdateTable("giver", table, new[] { "ID" }, "giverLog"));
            table.Rows.Clear();
            // A row with a null key makes UpdateTable return false.
            table.Rows.Add(null, "No ID");
            Assert.False(db.UpdateTable("giver", table, new[] { "ID" }, "giverLog"));

            string picture = Path.GetTempFileName();
            File.WriteAllBytes(picture, new byte[] { 9, 8 });
            // With true, SaveImage inserts a new row G4 that holds only the image, and the next
            // line fills in its name. With false it updates the existing row.
            Assert.Equal(DBUtility.savedMsg, db.SaveImage("giver", "Photo", picture, "ID", "G4", true));
            Assert.Equal(DBUtility.updateMsg, db.UpdateRow("giver", "Name", "Dee", "ID", "G4"));

            DataRow ada = db.RetrieveRow("giver", "ID", "G1");
            Assert.Equal("Ada O'Neil", ada["Name"]);
            Assert.Equal(12.5m, ada["Dues"]);
            Assert.Equal(4, ada["Visits"]);
            Assert.Equal("Bola B", db.RetrieveValue("giver", "ID", "Name", "G2"));
            Assert.Equal(new byte[] { 9, 8 }, (byte[])db.RetrieveRow("giver", "ID", "G4")["Photo"]);
            File.WriteAllBytes(picture, new byte[] { 7 });
            Assert.Equal(DBUtility.updateMsg, db.SaveImage("giver", "Photo", picture, "ID", "G4", false));
            Assert.Equal(new byte[] { 7 }, (byte[])db.RetrieveRow("giver", "ID", "G4")["Photo"]);
            // A missing picture file gives ERROR text, and no row is written.
            Assert.StartsWith("ERROR: ", db.SaveImage("giver", "Photo", picture + ".missing", "ID", "G5", true));
            Assert.False(db.DataExist("giver", "ID", "G5"));
            Assert.True(db.DataExist("giver", "Name", "Chi"));
            Assert.True(db.DeleteRow("giver", "ID", "G3"));
            // The second delete finds nothing and returns false.
            Assert.False(db.DeleteRow("giver", "ID", "G3"));
            Assert.False(db.DataExist("giver", "ID", "G3"));

            // The underscore in like matches exactly one character, so G1, G2 and G4 match and
            // longer IDs do not.
            Assert.Equal(3, db.FillTable("select * from giver where ID like 'G_'").Rows.Count);
            // Rows.Find works only because SelectTable sets the primary key.
            Assert.NotNull(db.SelectTable("giver", new ArrayList { "ID", "Name" }).Rows.Find("G2"));
            Assert.Single(db.SelectTable("giver", "ID", "G2").Rows);
            Assert.Single(db.SelectTable("giver", "ID", "G2", "Name", "Bola B").Rows);
            Assert.Equal(2, db.SelectTable("giver", "ID", "G2", "Name", "Ada O'Neil", false).Rows.Count);
            DataTable all = db.SelectTable("giver");
            int rows = all.Rows.Count;
            // No handles remain open on churchDB.db after these reads, and a later query through
            // another DBUtility does not change a DataTable that was already returned.
            Assert.Equal(0, Database.OpenHandles("churchDB.db"));
            new DBUtility().SelectTable("giver", "ID", "G2");
            Assert.Equal(rows, all.Rows.Count);
            Assert.Single(db.FilterDataTable(all, "Name", "Ada O'Neil").Rows);
            Assert.Equal("Ada O'Neil", db.SortDataTable(all, "Name ASC").Rows[0]["Name"]);
            // A missing key, a misspelled column, and an update of a key with no row all return
            // ERROR text, and the misspelled insert writes nothing.
            Assert.StartsWith("ERROR: ", db.SaveNewRow("giver", new HybridDictionary { ["Name"] = "No ID" }));
            Assert.StartsWith("ERROR: ", db.SaveNewRow("giver", new HybridDictionary { ["ID"] = "TYPO", ["Nmae"] = "Eve" }));
            Assert.False(db.DataExist("giver", "ID", "TYPO"));
            Assert.StartsWith("ERROR: ", db.UpdateRow("giver", new HybridDictionary { ["Name"] = "X" }, new[] { "ID" }, new[] { "nobody" }));
            Assert.Equal("Table not found", db.UpdateRow("noSuchTable", new HybridDictionary { ["Name"] = "X" }, new[] { "ID" }, new[] { "G1" }));
        }

        [Fact]
        public void GeneratesIDsQueriesAndSettings()
        {
            db.SaveNewRow("giver", new HybridDictionary { ["ID"] = "GV01", ["Name"] = "Eze" });
            // Width 2 pads the number part to two digits, so GV01 is followed by GV02.
            Assert.Equal("GV02", db.GenerateID("giver", "ID", "GV", false, 2));
            Assert.Equal("XXXXXXX", db.GenerateID("noSuchTable", "ID", "GV", false, 2));
            var columns = new List<string> { "ID", "Name" };
            // Unlike the Access utility, the table name is not bracketed.
            Assert.Equal("select [ID],[Name] from giver", db.CreateQueryString("giver", columns));
            Assert.Single(db.FillTable(db.CreateQueryString("giver", columns, "Name", "Ez", "like", true)).Rows);
            Assert.Single(db.FillTable(db.CreateQueryString("giver", columns, "Name", "Eze", "=")).Rows);
            Assert.Single(db.FillTable(db.CreateQueryString("giver", columns, "Name", "z", "ID", "GV01", "like")).Rows);

            // Insert fails for a key already stored, while Update changes it and Retrieve returns
            // the new value.
            Assert.True(db.Insert("ChurchName", "Grace Chapel"));
            Assert.False(db.Insert("ChurchName", "Again"));
            Assert.True(db.Update("ChurchName", "Grace Assembly"));
            Assert.Equal("Grace Assembly", db.Retrieve("ChurchName"));
            Assert.False(db.CreateTable("CREATE TABLE giver (ID int)"));
        }
    }
}
