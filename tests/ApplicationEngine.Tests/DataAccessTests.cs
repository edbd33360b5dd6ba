/*
 * Exercises the Access data layer end to end: table creation and the seeded login row, dropping
 * and recreating tables, password-zip backup and restore, every read and write form, ID and
 * query-string building, the settings store, and table and column listing. Each test gets its
 * DBUtility4Access from Database.Ready(), and Database.Created holds the messages from the table
 * creation that call performed. Outcomes are checked as the strings, bools or nulls the layer
 * returns, because it reports most failures that way instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using Ionic.Zip;
using Xunit;

namespace ApplicationEngine.Tests
{
    /// <summary>Creating, reading and writing the database through AccessDatabaseCreator, AppVariable.dbUtil and AccessServer.</summary>
    public class DataAccessTests
    {
        /// <summary>
        /// Comes from the same Database.Ready() call the other test classes use, so
        /// Database.Created and Database.Setting below refer to the database it prepared.
        /// </summary>
        private readonly DBUtility4Access db = Database.Ready();
        private readonly AccessDatabaseCreator creator = new AccessDatabaseCreator();

        /// <summary>
        /// Builds the path that UpdateTable's log name should map to: name plus .txt inside
        /// ThisApplication.AppDirectory, joined onto Environment.SpecialFolder.Personal.ToString().
        /// That call yields the enum name Personal, not a resolved folder, so the path is relative
        /// to the working directory; for example, noteLog gives
        /// Personal\&lt;AppDirectory&gt;\noteLog.txt.
        /// </summary>
        private static string LogPath(string name)
        {
            return Path.Combine(Environment.SpecialFolder.Personal.ToString(), ThisApplication.AppDirectory + "\\" + name + ".txt");
        }

        [Fact]
        public void CreatesTablesAndSeedsOneAdministrator()
        {
            // Preparation makes 18 tables, and every creation message ends with the same success
            // suffix.
            Assert.Equal(18, Database.Created.Count);
            Assert.All(Database.Created, r => Assert.EndsWith(" Table created successfully", r));

            // Running CreateLoginTable again on the prepared database must not fail, and
            // afterwards the admin row still has the seeded password and is the only login row, so
            // a rerun does not duplicate the account.
            Assert.NotEqual("Cannot create Login Table", creator.CreateLoginTable());
            Assert.Equal("123456", db.RetrieveValue("loginTable", "UserName", "Password", "admin"));
            Assert.Single(db.FillTable("select * from [loginTable]").Rows);

            // Recreating the church project table reports the normal creation text. The scratch
            // table shows that RunNonQuery reports Query Successful for DDL and that DropTable
            // returns true for a table that exists.
            Assert.Equal("CHURCHPROJECT Table created successfully", creator.DropRecreateChurchProjectTable());
            Assert.Equal("Query Successful", creator.RunNonQuery("CREATE TABLE [scratch] ([ID] Text(5) NOT NULL)"));
            Assert.True(creator.DropTable("scratch"));
        }

        [Fact]
        public void DropOfAMissingTableFailsAndRecreatesNothing()
        {
            // Dropping an absent table returns false rather than throwing. DropRecreate stops at
            // that failed drop, so its CREATE never runs and ListTables does not show the table
            // afterwards.
            Assert.False(creator.DropTable("neverMade"));
            Assert.StartsWith("Unable to DROP neverMade table",
                creator.DropRecreate("CREATE TABLE [neverMade] ([ID] Text(5) NOT NULL)", "neverMade"));
            Assert.DoesNotContain("neverMade", new AccessServer().ListTables());
            // Malformed SQL makes RunNonQuery return some text other than Query Successful.
            Assert.NotEqual("Query Successful", creator.RunNonQuery("select from nothing"));
        }

        [Fact]
        public void BacksUpToAPasswordZipAndRestoresIt()
        {
            // A GUID in N format (32 hex digits, no dashes) gives a folder of its own, so Single()
            // finds exactly the one zip that BackupDatabase wrote.
            string folder = Directory.CreateDirectory("backup-" + Guid.NewGuid().ToString("N")).FullName;
            Assert.Equal("Backup successful! ", creator.BackupDatabase(folder));
            string zipFile = Directory.GetFiles(folder, "*.zip").Single();
            // Every entry in the archive must be encrypted, which means the backup is password
            // protected.
            using (ZipFile zip = ZipFile.Read(zipFile))
                Assert.All(zip, e => Assert.True(e.UsesEncryption));

            // The restore extracts under ThisApplication.RestoreDirectory, set here with a
            // trailing separator. The search is recursive because the .mdb may sit in a subfolder
            // of the archive.
            ThisApplication.RestoreDirectory = Path.Combine(folder, "restore") + Path.DirectorySeparatorChar;
            Assert.StartsWith("Database Restore successful!", creator.RestoreDatabase(zipFile));
            Assert.NotEmpty(Directory.GetFiles(ThisApplication.RestoreDirectory, "*ChurchDB.mdb", SearchOption.AllDirectories));
        }

        [Fact]
        public void RestoreRefusesAnEntryOutsideTheRestoreFolder()
        {
            string folder = Directory.CreateDirectory("evil-" + Guid.NewGuid().ToString("N")).FullName;
            string zipFile = Path.Combine(folder, "evil.zip");
            using (var zip = new ZipFile())
            {
                // The entry name climbs one level above the extraction folder. Restoring must fail
                // as a whole and must not write escaped.txt next to the zip.
                zip.AddEntry("../escaped.txt", "x");
                zip.Save(zipFile);
            }
            // Unlike the backup test, the restore folder is set here without a trailing separator.
            ThisApplication.RestoreDirectory = Path.Combine(folder, "restore");
            Assert.StartsWith("Error: Database Restore Failed", creator.RestoreDatabase(zipFile));
            Assert.False(File.Exists(Path.Combine(folder, "escaped.txt")));
            // A zip path that does not exist gives the same failure prefix instead of an
            // exception.
            Assert.StartsWith("Error: Database Restore Failed", creator.RestoreDatabase(Path.Combine(folder, "none.zip")));
        }

        [Fact]
        public void ReadsRecordsInEveryForm()
        {
            // Three bank rows, two in one branch, give a different expected count for each filter
            // below: 3 for all rows, 2 for the branch, 1 when the name is added.
            db.SaveNewRow("bank", new HybridDictionary { ["ID"] = "B1", ["Name"] = "First", ["Branch"] = "Ikeja" });
            db.SaveNewRow("bank", new HybridDictionary { ["ID"] = "B2", ["Name"] = "Second", ["Branch"] = "Yaba" });
            db.SaveNewRow("bank", new HybridDictionary { ["ID"] = "B3", ["Name"] = "Third", ["Branch"] = "Ikeja" });

            DataTable all = db.SelectTable("bank");
            Assert.Equal(3, all.Rows.Count);
            // SelectTable sets the DataTable's PrimaryKey from the database key, which here is ID
            // alone.
            Assert.Equal("ID", all.PrimaryKey.Single().ColumnName);
            Assert.Equal(2, db.FilterDataTable(all, "Branch", "Ikeja").Rows.Count);
            // A value containing an apostrophe must pass through FilterDataTable without a
            // filter-syntax error and simply match no rows.
            Assert.Empty(db.FilterDataTable(all, "Name", "St Peter's").Rows);
            // Sorting by Name DESC puts Third first, because it is last alphabetically among
            // First, Second and Third.
            Assert.Equal("Third", db.SortDataTable(all, "Name DESC").Rows[0]["Name"]);
            Assert.Equal(3, db.SelectTable("bank", new ArrayList { "ID", "Name" }).Rows.Count);
            Assert.Equal(2, db.SelectTable("bank", "Branch", "Ikeja").Rows.Count);
            Assert.Single(db.SelectTable("bank", "Branch", "Ikeja", "Name", "First").Rows);
            // With false as the last argument, rows matching either condition count: the two Ikeja
            // rows plus the row named Second give 3. The default join, seen in the call above, is
            // AND, which gives 1.
            Assert.Equal(3, db.SelectTable("bank", "Branch", "Ikeja", "Name", "Second", false).Rows.Count);
            Assert.Equal("Second", db.FillTable("select [Name] from [bank] where [Branch] = 'Yaba'").Rows[0][0]);
            Assert.Equal("Second", db.RetrieveValue("bank", "ID", "Name", "B2"));
            // The key is passed with spaces around it, so RetrieveRow trims it before matching.
            Assert.Equal("Yaba", db.RetrieveRow("bank", "ID", " B2 ")["Branch"]);
            Assert.True(db.DataExist("bank", "Name", "Third"));
            Assert.False(db.DataExist("bank", "Name", "Fourth"));
        }

        [Fact]
        public void ReadsOfWhatIsMissingGiveNull()
        {
            // Reads against a missing table return null (false for DataExist) instead of throwing,
            // and a key with no row gives a null value.
            Assert.Null(db.SelectTable("noSuchTable"));
            Assert.Null(db.SelectTable("noSuchTable", "ID", "1"));
            Assert.Null(db.FillTable("select * from [noSuchTable]"));
            Assert.Null(db.RetrieveValue("bank", "ID", "Name", "nobody"));
            Assert.Null(db.RetrieveRow("noSuchTable", "ID", "1"));
            Assert.False(db.DataExist("noSuchTable", "ID", "1"));
        }

        [Fact]
        public void WritesRowsTablesAndImages()
        {
            // CreateTable returns true for new DDL, which gives the test a table with two known
            // text columns.
            Assert.True(db.CreateTable("CREATE TABLE [note] ([ID] Text(10) NOT NULL, [Body] Text(50) NULL, CONSTRAINT PK_note PRIMARY KEY([ID]))"));
            Assert.Equal(db.savedMsg, db.SaveNewRow("note", new HybridDictionary { ["ID"] = "N1", ["Body"] = "one" }));
            // The apostrophe in the new value must survive the update and read back unchanged.
            Assert.Equal(db.updateMsg, db.UpdateRow("note", new HybridDictionary { ["Body"] = "it's two" }, new[] { "ID" }, new[] { "N1" }));
            Assert.Equal("it's two", db.RetrieveValue("note", "ID", "Body", "N1"));
            // The five-argument UpdateRow overload sets one column on the row that matches one key
            // column.
            Assert.Equal(db.updateMsg, db.UpdateRow("note", "Body", "three", "ID", "N1"));
            Assert.Equal("three", db.RetrieveValue("note", "ID", "Body", "N1"));

            var table = new DataTable();
            table.Columns.Add("ID");
            table.Columns.Add("Body");
            table.Rows.Add("N2", "two");
            table.Rows.Add("N3", "three");
            // SaveNewTable inserts every row of a DataTable whose column names match the target
            // table.
            Assert.Equal(db.savedMsg, db.SaveNewTable("note", table));
            Assert.Equal("two", db.RetrieveValue("note", "ID", "Body", "N2"));

            // N3 already exists and N4 does not, so UpdateTable must update one row and insert the
            // other. Its log records both the update and the saved message, and the log is deleted
            // first so the Contains checks see only this call.
            table.Rows.Clear();
            table.Rows.Add("N3", "changed");
            table.Rows.Add("N4", "four");
            File.Delete(LogPath("noteLog"));
            Assert.True(db.UpdateTable("note", table, new[] { "ID" }, "noteLog"));
            Assert.Equal("changed", db.RetrieveValue("note", "ID", "Body", "N3"));
            Assert.Equal("four", db.RetrieveValue("note", "ID", "Body", "N4"));
            string log = File.ReadAllText(LogPath("noteLog"));
            Assert.Contains(db.updateMsg, log);
            Assert.Contains(db.savedMsg, log);

            // Deleting N3 and saving it again shows the key is free after a delete. N1, N2 and the
            // new N3 leave 3 rows.
            Assert.True(db.DeleteRow("note", "ID", "N3"));
            Assert.Equal(db.savedMsg, db.SaveNewRow("note", new HybridDictionary { ["ID"] = "N3", ["Body"] = "again" }));
            Assert.True(db.DeleteRow("note", "ID", "N4"));
            Assert.False(db.DataExist("note", "ID", "N4"));
            Assert.Equal(3, db.FillTable("select * from [note]").Rows.Count);

            // Image bytes are read from a file. SaveImage with the default last argument inserts a
            // new row, and false updates the existing IMG1 row. RetrieveRow returns the column as
            // a byte array.
            string picture = Path.GetTempFileName();
            File.WriteAllBytes(picture, new byte[] { 1, 2, 3, 255 });
            Assert.Equal(db.savedMsg, db.SaveImage("Image", "Image", picture, "ID", "IMG1"));
            Assert.Equal(new byte[] { 1, 2, 3, 255 }, (byte[])db.RetrieveRow("Image", "ID", "IMG1")["Image"]);
            File.WriteAllBytes(picture, new byte[] { 4, 5 });
            Assert.Equal(db.updateMsg, db.SaveImage("Image", "Image", picture, "ID", "IMG1", false));
            Assert.Equal(new byte[] { 4, 5 }, (byte[])db.RetrieveRow("Image", "ID", "IMG1")["Image"]);
        }

        [Fact]
        public void WriteFailuresComeBackAsText()
        {
            // A person row carrying only ID and Surname is rejected, and the failure comes back as
            // text starting with ERROR: rather than as an exception.
            Assert.StartsWith("ERROR: ", db.SaveNewRow("person", new HybridDictionary { ["ID"] = "NOFIRST", ["Surname"] = "X" }));
            Assert.Equal(db.savedMsg, db.SaveNewRow("bank", new HybridDictionary { ["ID"] = "BD", ["Name"] = "N", ["Branch"] = "B" }));
            // The first save of BD succeeds, and saving the same key again returns ERROR text.
            Assert.StartsWith("ERROR: ", db.SaveNewRow("bank", new HybridDictionary { ["ID"] = "BD", ["Name"] = "N", ["Branch"] = "B" }));
            // UpdateRow on a missing table returns exactly Table not found. DeleteRow with no
            // matching row returns false, and CreateTable for an existing name returns false.
            Assert.Equal("Table not found", db.UpdateRow("noSuchTable", new HybridDictionary { ["A"] = "1" }, new[] { "ID" }, new[] { "1" }));
            Assert.False(db.DeleteRow("bank", "ID", "nobody"));
            Assert.False(db.CreateTable("CREATE TABLE [bank] ([ID] Text(5))"));
        }

        [Fact]
        public void GeneratesIDsAndQueryStrings()
        {
            // The first call, with the fourth argument true and width 3, gives the prefix plus
            // 001. Once OF001 and OF002 exist, the next ID is OF003, one past the highest number.
            Assert.Equal("OF001", db.GenerateID("offering", "ID", "OF", true, 3));
            db.SaveNewRow("offering", new HybridDictionary { ["ID"] = "OF001", ["Description"] = "Sunday" });
            db.SaveNewRow("offering", new HybridDictionary { ["ID"] = "OF002", ["Description"] = "Thanksgiving" });
            Assert.Equal("OF003", db.GenerateID("offering", "ID", "OF", false, 3));

            var columns = new List<string> { "ID", "Description" };
            // CreateQueryString brackets every name and joins the columns with commas and no
            // spaces.
            string all = db.CreateQueryString("offering", columns);
            Assert.Equal("select [ID],[Description] from [offering]", all);
            Assert.Equal(2, db.FillTable(all).Rows.Count);
            // like with true matches Thanks anywhere in Description, which finds only OF002. The =
            // form compares the whole quoted value.
            string like = db.CreateQueryString("offering", columns, "Description", "Thanks", "like", true);
            Assert.Equal("OF002", db.FillTable(like).Rows.Cast<DataRow>().Single()["ID"]);
            string equal = db.CreateQueryString("offering", columns, "Description", "Sunday", "=");
            Assert.Equal("select [ID],[Description] from [offering] where [Description] ='Sunday'", equal);
            Assert.Single(db.FillTable(equal).Rows);
            // Both rows contain day, so getting a single row shows that the ID condition is
            // applied as well.
            string both = db.CreateQueryString("offering", columns, "Description", "day", "ID", "OF001", "like");
            Assert.Single(db.FillTable(both).Rows);
        }

        [Fact]
        public void GeneratedIDsKeepTheirLastTwentyCharacters()
        {
            // A missing table gives the fixed fallback XXXXXXX whatever the prefix and width.
            Assert.Equal("XXXXXXX", db.GenerateID("noSuchTable", "ID", "X", true, 3));
            // LONG plus 24 digits is 28 characters, and only the last 20 are kept. The result is
            // nineteen zeros and 1, so the prefix is lost completely.
            Assert.Equal(new string('0', 19) + "1", db.GenerateID("offeringGroup", "ID", "LONG", false, 24));
            // In a like condition the apostrophe is doubled and the value is wrapped in % on both
            // sides, even without the trailing bool.
            Assert.Equal("[Description] like '%O''Neil%'", db.CreateQueryString("offering", new List<string> { "ID" }, "Description", "O'Neil", "like").Split(" where ")[1]);
        }

        [Fact]
        public void KeepsApplicationSettings()
        {
            // Each setting key written here is read back through the matching ThisApplication
            // accessor. AuthenticatedUser is held on ThisApplication itself and returned by
            // UserName().
            Database.Setting("ChurchName", "Grace Chapel");
            Database.Setting("Address", "1 Hope Street");
            Database.Setting("Pastor", "PA01");
            Database.Setting("AssitantPastor", "PA02");
            Database.Setting("SMSUsername", "smsuser");
            Database.Setting("SMSPassword", "smspass");
            Database.Setting("FromAddress", "office@example.org");
            Database.Setting("EmailPassword", "mailpass");
            ThisApplication.AuthenticatedUser = "admin";

            Assert.Equal("Grace Chapel", ThisApplication.Name());
            Assert.Equal("1 Hope Street", ThisApplication.Address());
            Assert.Equal("PA01", ThisApplication.Leader());
            Assert.Equal("PA02", ThisApplication.AssistantLeader());
            Assert.Equal("smsuser", ThisApplication.SMS_UserName());
            Assert.Equal("smspass", ThisApplication.SMS_Password());
            Assert.Equal("office@example.org", ThisApplication.EmailFromAddress());
            Assert.Equal("mailpass", ThisApplication.EmailPassword());
            Assert.Equal("admin", ThisApplication.UserName());

            // Insert refuses a key that already exists, Update changes it in place, and Retrieve
            // gives null for an unknown key.
            Assert.False(db.Insert("ChurchName", "Second Insert"));
            Assert.True(db.Update("ChurchName", "Grace Chapel"));
            Assert.Null(db.Retrieve("NoSuchSetting"));
        }

        [Fact]
        public void ListsTablesAndColumns()
        {
            var server = new AccessServer();
            // ListTables includes the prepared tables. ListColumns returns columns in table order
            // and throws for a missing table instead of returning an empty list.
            Assert.Contains("person", server.ListTables());
            Assert.Contains("titheCard", server.ListTables());
            Assert.Equal(new[] { "ID", "Description", "Remark", "DateCreated" }, server.ListColumns("offering"));
            Assert.ThrowsAny<Exception>(() => server.ListColumns("noSuchTable"));
        }
    }
}
