using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.Common;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ApplicationEngine.Tests
{
    /// <summary>
    /// Starts each run on a new database: registers the OleDb factory as a caller must on .NET 10,
    /// deletes the files an earlier run left and creates every table through AccessDatabaseCreator.
    /// </summary>
    public static class Database
    {
        public static readonly List<string> Created = new List<string>();

        static Database()
        {
            DbProviderFactories.RegisterFactory("System.Data.OleDb", OleDbFactory.Instance);
            File.Delete(ThisApplication.DataDirectory + AppVariable.DBName);
            File.Delete("churchDB.db");
            var creator = new AccessDatabaseCreator();
            Created.Add(creator.CreateAddressTable());
            Created.Add(creator.CreateAppOwnerTable());
            Created.Add(creator.CreateBankTable());
            Created.Add(creator.CreateCellTable());
            Created.Add(creator.CreateChurchProjectTable());
            Created.Add(creator.CreateDepartmentTable());
            Created.Add(creator.CreateImageTable());
            Created.Add(creator.CreateLoginTable());
            Created.Add(creator.CreateMeetingTable());
            Created.Add(creator.CreateMembersTable());
            Created.Add(creator.CreateOfferingTable());
            Created.Add(creator.CreateOfferingGroupTable());
            Created.Add(creator.CreateP2PrelationshipTable());
            Created.Add(creator.CreatePaymentsTable());
            Created.Add(creator.CreatePersonTable());
            Created.Add(creator.CreateTitheCardTable());
            Created.Add(creator.CreateMainChurchTable());
            Created.Add(creator.CreateAssociationTable());
        }

        /// <summary>The shared DBUtility4Access, once the database is ready.</summary>
        public static DBUtility4Access Ready()
        {
            return AppVariable.dbUtil;
        }

        /// <summary>Saves a person with the fields that Person requires.</summary>
        public static string SavePerson(string id, string firstname, string surname, DateTime dateOfBirth, string mobile = null, string mobile2 = null)
        {
            return Ready().SaveNewRow("person", new HybridDictionary
            {
                ["ID"] = id, ["Firstname"] = firstname, ["Surname"] = surname, ["DateOfBirth"] = dateOfBirth,
                ["Mobile"] = mobile, ["Mobile2"] = mobile2
            });
        }

        /// <summary>How many of this process's open handles are on the file, as Linux lists them.</summary>
        public static int OpenHandles(string file)
        {
            return Directory.GetFiles("/proc/self/fd").Count(fd => new FileInfo(fd).LinkTarget == Path.GetFullPath(file));
        }

        /// <summary>Saves an appOwner setting, whether or not an earlier test saved it.</summary>
        public static void Setting(string key, string value)
        {
            if (!Ready().Insert(key, value)) Ready().Update(key, value);
        }
    }
}
