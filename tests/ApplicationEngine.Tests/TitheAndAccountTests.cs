/*
 * Checks TitheCard and AccountBase against rows in the payments table. In those rows Payer holds a
 * card or account ID, AppliedTo holds the purpose, and Type is CR or DR. Pay inserts one payment
 * and asserts that it was saved, so a reused payment ID fails the test straight away.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using Xunit;

namespace ApplicationEngine.Tests
{
    /// <summary>Tithe cards and account balances over saved payments.</summary>
    public class TitheAndAccountTests
    {
        private readonly DBUtility4Access db = Database.Ready();

        private void Pay(string id, string payer, decimal amount, DateTime date, string appliedTo = "TITHE", string type = "CR")
        {
            Assert.Equal(db.savedMsg, db.SaveNewRow("payments", new HybridDictionary
            {
                ["ID"] = id, ["Description"] = "payment", ["Amount"] = amount, ["Type"] = type, ["Payer"] = payer,
                ["AppliedTo"] = appliedTo, ["PaymentDate"] = date, ["DateCreated"] = DateTime.Now
            }));
        }

        [Fact]
        public void TitheCardTotalsItsPaymentsByWeekAndMonth()
        {
            Database.SavePerson("TO01", "Card", "Owner", new DateTime(1980, 1, 1));
            db.SaveNewRow("titheCard", new HybridDictionary
            {
                ["ID"] = "TC01", ["Description"] = "card", ["Owner"] = "TO01",
                ["IssuedDate"] = new DateTime(2025, 1, 1), ["ExpiredDate"] = new DateTime(2027, 1, 1)
            });
            // T4 falls in another year, T5 applies to OFFERING, and T6 belongs to another payer.
            // That leaves T1 to T4 as the card's payments, and only T1 to T3 fall in 2026.
            Pay("T1", "TC01", 100m, new DateTime(2026, 1, 7));
            Pay("T2", "TC01", 50.25m, new DateTime(2026, 1, 8));
            Pay("T3", "TC01", 30m, new DateTime(2026, 3, 30));
            Pay("T4", "TC01", 999m, new DateTime(2025, 3, 30));
            Pay("T5", "TC01", 777m, new DateTime(2026, 1, 9), "OFFERING");
            Pay("T6", "OTHER", 555m, new DateTime(2026, 1, 9));

            var card = new TitheCard("TC01");
            Assert.Equal("Owner Card ", card.Owner.Name);
            Assert.Equal(4, card.Payments().Rows.Count);
            Assert.Equal(new[] { "T1", "T2", "T3" }, card.Payments(2026).Rows.Cast<DataRow>().Select(r => r["ID"]).OrderBy(i => i));
            Assert.Equal(2, card.Payments(2026, 1).Rows.Count);

            // The grid is indexed by week of month and then month, both from zero: 7 January is
            // [0,0], 8 January is week 2 at [1,0], and 30 March is week 5 of March at [4,2].
            decimal[,] grid = card.StructurePayment(2026);
            Assert.Equal(100m, grid[0, 0]);
            Assert.Equal(50.25m, grid[1, 0]);
            Assert.Equal(30m, grid[4, 2]);
            Assert.Equal(180.25m, card.TotalYearPayment(2026));
            Assert.Equal(150.25m, card.TotalMonthPayment(2026, 1));
            Assert.Equal(0m, card.TotalMonthPayment(2026, 2));
        }

        [Fact]
        public void WeeksCountFromTheFirstFullWeekAndTheDayOfMonth()
        {
            var card = new TitheCard();
            // 4 January 2026 is the first Sunday of the year and starts week 1, while the 3rd
            // still counts as week 52 of the previous year. Week of month runs in blocks of seven
            // days, so days 29 to 31 are week 5.
            Assert.Equal(1, card.GetWeek(new DateTime(2026, 1, 4)));
            Assert.Equal(52, card.GetWeek(new DateTime(2026, 1, 3)));
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 5 },
                new[] { 7, 8, 21, 28, 29, 31 }.Select(d => card.GetWeekOfMonth(new DateTime(2026, 12, d))));
        }

        [Fact]
        public void AccountGivesBalancesAndStatements()
        {
            Pay("AC1", "ACCT1", 100m, new DateTime(2026, 3, 31), "GENERAL", "CR");
            Pay("AC2", "ACCT1", 20m, new DateTime(2026, 4, 1), "GENERAL", "CR");
            Pay("AC3", "ACCT1", -5m, new DateTime(2026, 4, 30), "GENERAL", "DR");
            Pay("AC4", "ACCT1", 7m, new DateTime(2026, 5, 1), "GENERAL", "CR");
            // The arguments are the account ID, the payments column to match it against, and an
            // AppliedTo value that is trimmed and compared without regard to case. The balance is
            // the plain sum 100 + 20 - 5 + 7 = 122, with DR amounts stored negative.
            var account = new AccountBase("ACCT1", "Payer", " General ");

            Assert.Equal(122m, account.AccountBalance());
            // Both dates are inclusive, so the range holds AC2 and AC3. With only one date the
            // table ends at that date: AC1 to AC3 give 3 rows.
            DataTable april = account.TransactionTable(new DateTime(2026, 4, 1), new DateTime(2026, 4, 30));
            Assert.Equal(new[] { "AC2", "AC3" }, april.Rows.Cast<DataRow>().Select(r => r["ID"]).OrderBy(i => i));
            Assert.Equal(3, account.TransactionTable(new DateTime(2026, 4, 30)).Rows.Count);
            // The type is trimmed before matching, and the April DR rows sum to -5.
            Assert.Equal(-5m, account.CalculateTransaction(april, "DR "));
            // The opening balance counts only payments before 1 April, with the time of day
            // ignored, so it is 100.
            Assert.Equal(100m, account.GetOpeningBalance(new DateTime(2026, 4, 1, 15, 0, 0)));
            // The closing balance is the opening 100 plus April's 20 and -5, which gives 115.
            Assert.Equal(115m, account.GetClosingBalance(new DateTime(2026, 4, 1), new DateTime(2026, 4, 30)));
            Assert.Equal(0m, new AccountBase("NOONE", "Payer", "").AccountBalance());
        }

        [Fact]
        public void AmountsAreFormattedWithNegativesInBrackets()
        {
            var account = new AccountBase("X", "Payer", "");
            // Negative amounts show in brackets with no minus sign, with thousands separators and
            // two decimals.
            Assert.Equal("(1,234.50)", account.Formatdecimal(-1234.5m));
            Assert.Equal("1,234.50", account.Formatdecimal(1234.5m));
            // Calcnextsum adds 100 and -250.5, which gives -150.5, and shows it in brackets with
            // the minus sign kept.
            Assert.Equal("(-150.50)", account.Calcnextsum(100m, -250.5m));
            Assert.Equal("0.00", account.Calcnextsum(0m, 0m));
        }
    }
}
