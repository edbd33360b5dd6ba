/*
 * Represents a tithe card loaded by ID through DBObject and reports the card's payments from the
 * payments table. Payments can be filtered by year or month, totalled, or laid out on a
 * week-by-month grid. The year and month overloads of Payments fetch all tithe payments for the
 * card, delete the rows that don't match and accept the changes. StructurePayment and the totals
 * read those filtered tables.
 */
using System;
using System.Data;

namespace ApplicationEngine
{
    public class TitheCard : DBObject
    {
        public TitheCard()
        { }

        public TitheCard(string id) : base(id, "titheCard", "ID")
        {      
            ID = id.Trim();
            // Fields are copied only when _Row is set; otherwise the card keeps its ID and default
            // values. The Owner column is read as a Person ID.
            if (_Row != null)
            {
                Description = _Row["Description"].ToString().Trim();
                Owner = new Person(_Row["Owner"].ToString().Trim());
                IssueDate = (DateTime)_Row["IssuedDate"];
                ExpireDate = (DateTime)_Row["ExpiredDate"];
                Remark = _Row["Remark"].ToString().Trim();
                try
                {
                    // A DateCreated value that cannot be cast to DateTime, such as a database
                    // null, is logged and the property keeps its default.
                    DateCreated = (DateTime)_Row["DateCreated"];
                }
                catch (Exception ex)
                {
                    FileUtility.WriteToLogFile(ex.Message);
                }
            }
        }

        private string _id, _description, _remark;
        private Person _Owner;
        private DateTime _issueDate, _expireDate, _dateCreated;

        public virtual string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public virtual string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public virtual Person Owner
        {
            get { return _Owner; }
            set { _Owner = value; }
        }

        public virtual DateTime IssueDate
        {
            get { return _issueDate; }
            set { _issueDate = value; }
        }

        public virtual DateTime ExpireDate
        {
            get { return _expireDate; }
            set { _expireDate = value; }
        }

        public virtual string Remark
        {
            get { return _remark; }
            set { _remark = value; }
        }

        public virtual DateTime DateCreated
        {
            get { return _dateCreated; }
            set { _dateCreated = value; }
        }

        #region user defined methodds

        public DataTable Payments(int year)
        {
            DataTable payments = Payments();
            
            foreach (DataRow r in payments.Rows)
            {
                DateTime dt = (DateTime)r["PaymentDate"];
                if (dt.Year != year) //Get payments for the specified year only
                {
                    payments.Rows[payments.Rows.IndexOf(r)].Delete();
                }
            }//foreach row
            // Commits the deletions made in the loop, so the returned table holds only rows whose
            // PaymentDate, which must be a DateTime, falls in the given year.
            payments.AcceptChanges();
            return payments;
        }

        public DataTable Payments(int year, int month)
        {
            DataTable payments = Payments();

            foreach (DataRow r in payments.Rows)
            {
                DateTime dt = (DateTime)r["PaymentDate"];
                if (dt.Year != year || dt.Month != month) //Get payments for the specified year and month only
                {
                    payments.Rows[payments.Rows.IndexOf(r)].Delete();
                }
            }//foreach row
            // Here both year and month must match, so a payment in the same month of another year
            // is removed.
            payments.AcceptChanges();
            return payments;
        }

        /// <summary>
        /// Gets the week number 
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public int GetWeek(DateTime date)
        {
            // Weeks start on Sunday and week 1 is the first full such week, so days before it fall
            // in the last week of the previous year.
            System.Globalization.GregorianCalendar gc = new System.Globalization.GregorianCalendar(
                System.Globalization.GregorianCalendarTypes.Localized);
            return gc.GetWeekOfYear(date, System.Globalization.CalendarWeekRule.FirstFullWeek, DayOfWeek.Sunday);
        }

        public int GetWeekOfMonth(DateTime date)
        {
            int day = date.Day;
            // Weeks are fixed seven-day blocks counted from day 1, not calendar weeks. Days 1–7
            // give 1, 8–14 give 2, and so on up to 29–31 giving 5, so results range from 1 to 5.
            if (day <= 7)
            {
               return 1;
            }
            else if (day <=14)
            {
                return 2;
            }
            else if (day <= 21)
            {
                return 3;
            }
            else if (day <= 28)
            {
                return 4;
            }
            else
            {
                return 5;
            }
        }

        public DataTable Payments()
        {
            // Fetches every payments row with AppliedTo equal to "TITHE" and payer equal to this
            // card's ID; the year and month overloads filter this table.
            return AppVariable.dbUtil.SelectTable("payments", "AppliedTo", "TITHE",
                "payer", ID, true);
        }
        /// <summary>
        /// Creates a structured data for 5x12 for a specified year, where rows=weeks and columns = months.
        /// </summary>
        /// <param name="year"></param>
        /// <returns></returns>
        public decimal[,] StructurePayment(int year)
        {
            decimal[,] accumulator = new decimal[5, 12];
            foreach (DataRow row in Payments(year).Rows)
            {
                DateTime dt = (DateTime)row["PaymentDate"];
                // Week and month are shifted to zero-based indexes, so a payment of 500 on day 20
                // of March lands in row 2, column 2. Amount must be stored as decimal for the cast
                // to succeed.
                accumulator[GetWeekOfMonth(dt) - 1, dt.Month - 1] += (decimal)(row["Amount"]);
            }
            return accumulator;
        }

        public decimal TotalYearPayment(int year)
        {
            decimal value = 0;
            foreach (DataRow row in Payments(year).Rows)
            {
                // A year with no payments totals 0.
                value += (decimal)(row["Amount"]);
            }
            return value;
        }

        public decimal TotalMonthPayment(int year,int month)
        {
            decimal value = 0;
            foreach (DataRow row in Payments(year,month).Rows)
            {
                value += (decimal)(row["Amount"]);
            }
            return value;
        }

        #endregion
    }
}
