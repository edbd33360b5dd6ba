/*
 * Has AccessDatabaseCreator create the app-owner, person, tithe card and payments tables, saves
 * the church's settings and rows through the shared AppVariable.dbUtil, then prints what
 * ThisApplication, Group, TitheCard and AccountBase read back.
 */
using System;
using System.Collections.Specialized;
using System.Data.Common;
using System.Data.OleDb;
using ApplicationEngine;

// The library's example: a church's settings, one member, a tithe card and two tithe payments,
// saved through AppVariable.dbUtil and read back through the library's own classes.
class Program
{
    static void Main()
    {
        // machine.config registers the provider on Windows; on .NET the caller does.
        DbProviderFactories.RegisterFactory("System.Data.OleDb", OleDbFactory.Instance);

        var creator = new AccessDatabaseCreator();
        creator.CreateAppOwnerTable();
        creator.CreatePersonTable();
        creator.CreateTitheCardTable();
        creator.CreatePaymentsTable();

        DBUtility4Access db = AppVariable.dbUtil;
        // When Insert reports false, the setting is written with Update instead, so the example
        // also runs on a database that already holds it; Pastor P001 is the person saved below.
        if (!db.Insert("ChurchName", "Grace Chapel")) db.Update("ChurchName", "Grace Chapel");
        if (!db.Insert("Pastor", "P001")) db.Update("Pastor", "P001");

        // P001 ties this person to the Pastor setting above and to the tithe card's Owner below.
        db.SaveNewRow("person", new HybridDictionary
        {
            ["ID"] = "P001", ["Firstname"] = "John", ["Surname"] = "Adeyemi",
            ["DateOfBirth"] = new DateTime(1970, 3, 21), ["Mobile"] = "08031234567"
        });
        db.SaveNewRow("titheCard", new HybridDictionary
        {
            ["ID"] = "TC001", ["Description"] = "Tithe card", ["Owner"] = "P001",
            ["IssuedDate"] = new DateTime(2026, 1, 1), ["ExpiredDate"] = new DateTime(2026, 12, 31)
        });
        // Both payments are dated 2026 and together come to 5000 + 7500 = 12500.
        SavePayment(db, "PAY001", 5000m, new DateTime(2026, 1, 4));
        SavePayment(db, "PAY002", 7500m, new DateTime(2026, 2, 1));

        var card = new TitheCard("TC001");
        var account = new AccountBase("TC001", "Payer", "Tithe");
        Console.WriteLine("Church:       " + ThisApplication.Name());
        Console.WriteLine("Leader:       " + new Group().Leader.Name);
        Console.WriteLine("Card owner:   " + card.Owner.Name);
        Console.WriteLine("Tithe 2026:   " + account.Formatdecimal(card.TotalYearPayment(2026)));
        Console.WriteLine("Balance:      " + account.Formatdecimal(account.AccountBalance()));
    }

    /// <summary>
    /// Saves one credit (CR) tithe payment against card TC001; only the ID, amount and date vary
    /// between calls.
    /// </summary>
    static void SavePayment(DBUtility4Access db, string id, decimal amount, DateTime date)
    {
        db.SaveNewRow("payments", new HybridDictionary
        {
            ["ID"] = id, ["Description"] = "Tithe", ["Amount"] = amount, ["Type"] = "CR",
            ["Payer"] = "TC001", ["AppliedTo"] = "TITHE", ["PaymentDate"] = date, ["DateCreated"] = DateTime.Now
        });
    }
}
