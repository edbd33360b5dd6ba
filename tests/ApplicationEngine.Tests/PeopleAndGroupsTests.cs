/*
 * Checks that Person, its derived classes, Address, and the group and fellowship classes fill
 * themselves from saved rows when constructed with an ID, and that an unknown ID leaves defaults
 * rather than throwing. Rows are written directly through DBUtility4Access or Database.SavePerson
 * and then read back through the constructors, so each test depends on the column names it writes.
 * A person's Name joins surname, first name and middle name with spaces, which leaves a trailing
 * space when the middle name is empty.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using Xunit;

namespace ApplicationEngine.Tests
{
    /// <summary>People, lists of people and groups, loaded from saved rows.</summary>
    public class PeopleAndGroupsTests
    {
        private readonly DBUtility4Access db = Database.Ready();

        /// <summary>
        /// Writes one row to any group table that has ID, Name, Leader, AssistantLeader, Remark and
        /// DateCreated columns. The fixed date lets Department's DateCreated be checked exactly.
        /// </summary>
        private void SaveGroup(string table, string id, string name, string leader, string assistant)
        {
            db.SaveNewRow(table, new HybridDictionary
            {
                ["ID"] = id, ["Name"] = name, ["Leader"] = leader, ["AssistantLeader"] = assistant,
                ["Remark"] = "r", ["DateCreated"] = new DateTime(2020, 2, 2)
            });
        }

        [Fact]
        public void LoadsPeopleWithTheirAddresses()
        {
            db.SaveNewRow("address", new HybridDictionary
            {
                ["ID"] = "AD01", ["No"] = 12, ["Street"] = "Hope Street", ["BusStop"] = "Market", ["Area"] = "Yaba",
                ["Town"] = "Lagos", ["State"] = "Lagos State", ["Country"] = "Nigeria"
            });
            db.SaveNewRow("person", new HybridDictionary
            {
                ["ID"] = "PE01", ["Firstname"] = "Ada", ["Middlename"] = "Ngozi", ["Surname"] = "Obi",
                ["DateOfBirth"] = new DateTime(1985, 7, 9), ["HomeAddress"] = "AD01", ["OfficeAddress"] = "AD01",
                ["Mobile"] = "08031234567", ["Email"] = "ada@example.org"
            });

            // Person, Member, Worker, Minister and Pastor all load the same person row by ID, and
            // HomeAddress and OfficeAddress are loaded as Address objects from the stored address
            // IDs.
            var person = new Person("PE01");
            Assert.Equal("Obi Ada Ngozi", person.Name);
            Assert.Equal(new DateTime(1985, 7, 9), person.DateOfBirth);
            Assert.Equal("ada@example.org", person.Email);
            // Address.ToString joins No, Street, BusStop, Area, Town, State and Country with a
            // comma and a space.
            Assert.Equal("12, Hope Street, Market, Yaba, Lagos, Lagos State, Nigeria", person.HomeAddress.ToString());
            Assert.Equal("Lagos", person.OfficeAddress.Town);
            Assert.Equal("Obi Ada Ngozi", new Member("PE01").Name);
            Assert.Equal("08031234567", new Worker("PE01").Mobile);
            Assert.Equal("PE01", new Minister("PE01").ID);
            Assert.Equal("AD01", new Pastor("PE01").HomeAddress.ID);

            // An unknown ID leaves ID null and DateOfBirth at its default, and an unknown address
            // leaves No at 0.
            var nobody = new Person("NOBODY");
            Assert.Null(nobody.ID);
            Assert.Equal(default(DateTime), nobody.DateOfBirth);
            Assert.Equal(0, new Address("NOWHERE").No);
        }

        [Fact]
        public void BirthdayIsTheDayAndMonthInAnyYear()
        {
            // A birth date exactly 30 years before today matches, and one day later does not, so
            // VerifyBirthday compares day and month but not year.
            DateTime born = DateTime.Today.AddYears(-30);
            Database.SavePerson("BD01", "Birth", "Day", born);
            Database.SavePerson("BD02", "Birth", "Tomorrow", born.AddDays(1));
            Assert.True(new Person("BD01").VerifyBirthday());
            Assert.False(new Person("BD02").VerifyBirthday());
        }

        [Fact]
        public void ListsPhoneNumbersAndNames()
        {
            Database.SavePerson("PH01", "First", "Phone", new DateTime(1990, 1, 1), "0801", "0901");
            Database.SavePerson("PH02", "Second", "Phone", new DateTime(1990, 1, 1), "", "0902");
            Database.SavePerson("PH03", "Third", "Phone", new DateTime(1990, 1, 1), "", "");
            var ids = new DataTable();
            ids.Columns.Add("PersonID");
            ids.Rows.Add("PH01");
            ids.Rows.Add("PH02");
            ids.Rows.Add("PH03");

            // One number is taken per person, and people with none are skipped: PH01 gives 0801,
            // PH02 has only its second number 0902, and PH03 adds nothing.
            Assert.Equal("0801,0902", Person.RetrievePhoneNos(ids, "PersonID"));
            // Names puts a MEMBERS NAME heading first and then one name per ID row, in row order.
            Assert.Equal(new[] { "MEMBERS NAME", "Phone First ", "Phone Second ", "Phone Third " }, Person.Names(ids, "PersonID"));
            var all = Person.AllPersons();
            Assert.Equal("MEMBERS NAME", all[0]);
            Assert.Contains("Phone Third ", all);
            // AllPersons has one entry per person row plus the heading.
            Assert.Equal(db.FillTable("select * from [person]").Rows.Count + 1, all.Count);
        }

        [Fact]
        public void LoadsGroupsFromTheirTables()
        {
            Database.SavePerson("GL01", "Lead", "Er", new DateTime(1970, 1, 1));
            Database.SavePerson("GL02", "Assist", "Ant", new DateTime(1971, 1, 1));
            db.SaveNewRow("address", new HybridDictionary { ["ID"] = "AD02", ["No"] = 3, ["Street"] = "Cell Road" });
            db.SaveNewRow("cell", new HybridDictionary
            {
                ["ID"] = "C1", ["Name"] = "Yaba Cell", ["Address"] = "AD02", ["Leader"] = "GL01",
                ["AssistantLeader"] = "GL02", ["Host"] = "GL02"
            });
            SaveGroup("dept", "D1", "Choir", "GL01", "GL02");
            SaveGroup("mainChurch", "M1", "Main Church", "GL01", "GL02");
            SaveGroup("association", "A1", "Men", "GL02", "GL01");

            // HouseFellowship loads Leader, AssistantLeader and Host as people and Place as the
            // cell's address. An unknown cell leaves Host null.
            var cell = new HouseFellowship("C1");
            Assert.Equal("Yaba Cell", cell.Name);
            Assert.Equal("Er Lead ", cell.Leader.Name);
            Assert.Equal("Ant Assist ", cell.AssistantLeader.Name);
            Assert.Equal("Cell Road", cell.Place.Street);
            Assert.Equal("GL02", cell.Host.ID);
            Assert.Null(new HouseFellowship("NONE").Host);

            // The ID is trimmed before the lookup.
            var dept = new Department(" D1 ");
            Assert.Equal("D1", dept.ID);
            Assert.Equal("Choir", dept.Name);
            Assert.Equal(new DateTime(2020, 2, 2), dept.DateCreated);
            Assert.Equal("Main Church", new Church("M1").Name);
            Assert.Equal("Er Lead ", new Association("A1").AssistantLeader.Name);
            // Group reads any of these tables when given the table name, and an unknown ID leaves
            // Name null.
            Assert.Equal("Choir", new Group("D1", "dept").Name);
            Assert.Null(new Group("NONE", "dept").Name);

            Database.Setting("ChurchName", "Grace Chapel");
            Database.Setting("Pastor", "GL01");
            // The parameterless Group describes the church itself from settings: its ID is CH, its
            // name comes from ChurchName, and its leader is a Pastor loaded from the Pastor
            // setting.
            var church = new Group();
            Assert.Equal("CH", church.ID);
            Assert.Equal("Grace Chapel", church.Name);
            Assert.IsType<Pastor>(church.Leader);
            Assert.Equal("Er Lead ", church.Leader.Name);
        }
    }
}
