/*
 * Sums and lists one account's payments. Each query reloads the payments rows whose chosen column
 * equals ID through AppVariable.dbUtil, then filters or totals them in memory. Balances add the
 * Amount values as stored, and the two formatting helpers show negative totals in parentheses.
 * Nothing is cached, so every call sees the current table.
 */
using System;
using System.Data;

namespace ApplicationEngine
{
    /// <summary>
    /// The account is the set of payments rows whose AccountColumnName column equals ID. Balances
    /// are sums of their Amount values.
    /// </summary>
    public class AccountBase
    {
        public string ID;
        private string paymentsTableName = "payments";
        private string AccountColumnName = "payer";
        public string Description = "";

        /// <summary>
        /// descrip must not be null, since Trim is called on it; id is stored untrimmed.
        /// </summary>
        public AccountBase(string id, string Column, string descrip)
        {
            ID = id;
            AccountColumnName = Column;
            Description = descrip.Trim();
        }

        /// <summary>
        /// Adds every Amount regardless of date. A missing table gives 0, and an empty or
        /// non-numeric Amount makes decimal.Parse throw.
        /// </summary>
        public decimal AccountBalance()
        {
            decimal total = 0;
            var dt = AppVariable.dbUtil.SelectTable(paymentsTableName, AccountColumnName, ID);
            if (dt != null)
            {
                foreach (DataRow rw in dt.Rows)
                    total += decimal.Parse(rw["Amount"].ToString());
            }

            return total;
        }

        public DataTable TransactionTable(DateTime start, DateTime endDate)
        {
            var dt = AppVariable.dbUtil.SelectTable(paymentsTableName, AccountColumnName, ID);
            if (dt == null) return new DataTable();
            var dv = new DataView(dt);
            // Both bounds are inclusive and go into the filter text as short date strings. ToTable
            // returns a copy, so edits to the result do not reach the loaded table.
            dv.RowFilter = "PaymentDate >='" +  start.ToShortDateString() + "' and PaymentDate <='" + endDate.ToShortDateString() + "'";
            return dv.ToTable();
        }

        public DataTable TransactionTable(DateTime endDate)
        {
            var dt = AppVariable.dbUtil.SelectTable(paymentsTableName, AccountColumnName, ID);
            if (dt == null) return new DataTable();
            var dv = new DataView(dt);
            dv.RowFilter = "PaymentDate <='" + endDate.ToString() +"'";
            return dv.ToTable();
        }

        protected static DataTable Table(string tbName)
        {
            return AppVariable.dbUtil.SelectTable(tbName);
        }

        /// <summary>
        /// Trans needs Type and Amount columns, such as TransactionTable returns. Matching trims
        /// both sides but keeps case: rows typed "Tithe " 50, "Tithe" 20 and "tithe" 5 give 70 for
        /// "Tithe".
        /// </summary>
        public  decimal CalculateTransaction(DataTable Trans, string TransType)
        {
            decimal total = 0;
            foreach(DataRow rw in Trans.Rows)
                if (rw["Type"].ToString().Trim() == TransType.Trim())
                {
                    total += decimal.Parse(rw["Amount"].ToString());
                }

            return total;
        }

        public decimal GetOpeningBalance(DateTime Tdate)
        {
            decimal total = 0;
            var dt = AppVariable.dbUtil.SelectTable(paymentsTableName, AccountColumnName, ID);
            if (dt != null)
            {
                foreach (DataRow rw in dt.Rows)
                {
                    // Counts rows strictly before the day of Tdate: for Tdate 15 March 10:30, rows
                    // of 14 March count and rows of 15 March do not.
                    if (DateTime.Parse(rw["PaymentDate"].ToString()) < Tdate.Date)
                    {
                        total += decimal.Parse(rw["Amount"].ToString());
                    }
                }
            }
            return total;
        }

        public decimal GetClosingBalance(DateTime Tdate, DateTime Tdate2)
        {
            var dt = AppVariable.dbUtil.SelectTable(paymentsTableName, AccountColumnName, ID);
            // The opening balance covers everything before Tdate's day, so adding the rows from
            // Tdate.Date through Tdate2.Date gives the balance at the end of the range; the table
            // is read twice.
            decimal total = GetOpeningBalance(Tdate.Date);

            if (dt != null)
            {
                foreach (DataRow rw in dt.Rows)
                {
                    if (DateTime.Parse(rw["PaymentDate"].ToString()) >= Tdate.Date && DateTime.Parse(rw["PaymentDate"].ToString()) <= Tdate2.Date)
                    {
                        total += decimal.Parse(rw["Amount"].ToString());
                    }
                }
            }
            return total;
        }

        public string Calcnextsum(decimal prevSum, decimal value)
        {
            decimal nextSum = prevSum + value;
            // Returns the running total prevSum + value as text, so 1000 + 234.5 gives "1,234.50".
            // A negative total is wrapped in parentheses with ToString's minus sign kept inside.
            if (nextSum < 0)
            {
                return "("+nextSum.ToString("###,###,##0.00")+")";
            }

            return nextSum.ToString("###,###,##0.00");
        }

        public string Formatdecimal(decimal value)
        {
            if (value < 0)
            {
                // Parentheses replace the sign: -1234.5 gives "(1,234.50)" and 0.5 gives "0.50".
                return "("+ Math.Abs(value).ToString("###,###,##0.00") +")";
            }

            return Math.Abs(value).ToString("###,###,##0.00");
        }
    }
}
