/*
 * Person passes the id, the person table and the key column ID to the DBObject base and, when _Row
 * is set, copies its columns into properties, trimming the text ones. The static helpers take a
 * table of ids and build a Person for each row, so they read the database once per row, collecting
 * phone numbers or display names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

namespace ApplicationEngine
{
    public class Person : DBObject
    {
        static string _tbName = "person";
        /// <summary>
        /// Has no access modifier, so it is private; outside code sees it only through Name.
        /// </summary>
        string Firstname { get; set; }
        public virtual string ID { get; set; }
        public virtual string Middlename { get; set; }
        public virtual string Surname { get; set; }
        /// <summary>
        /// Puts Surname first, then Firstname and Middlename, single-spaced; an empty part leaves a
        /// double or trailing space, as "A B " for an empty Middlename.
        /// </summary>
        public string Name { get { return Surname + " " + Firstname + " " + Middlename; } }
        public virtual System.DateTime DateOfBirth { get; set; }
        public virtual Address HomeAddress { get; set; }
        public virtual Address OfficeAddress { get; set; }
        public virtual string Occupation { get; set; }
        public virtual string LGA { get; set; }
        public virtual string State { get; set; }
        public virtual string Nationality { get; set; }
        public virtual string Mobile { get; set; }
        public virtual string Mobile2 { get; set; }
        public virtual string Email { get; set; }
        public virtual string Remark { get; set; }

        public Person(string id) : base(id, _tbName, "ID")
        {
            // With no row every property keeps its default: null strings, and DateTime.MinValue as
            // DateOfBirth.
            if (_Row != null)
            {
                this.ID = _Row["ID"].ToString().Trim();
                this.Firstname = _Row["Firstname"].ToString().Trim();
                this.Middlename = _Row["Middlename"].ToString().Trim();
                this.Surname = _Row["Surname"].ToString().Trim();
                // A direct cast, so a null DateOfBirth in the row throws here.
                this.DateOfBirth = (DateTime)_Row["DateOfBirth"];
                this.HomeAddress = new Address(_Row["HomeAddress"].ToString());
                this.OfficeAddress = new Address(_Row["OfficeAddress"].ToString());
                this.Occupation = _Row["Occupation"].ToString().Trim();
                this.LGA = _Row["LGA"].ToString().Trim();
                this.State = _Row["State"].ToString().Trim();
                this.Nationality = _Row["Nationality"].ToString().Trim();
                this.Mobile = _Row["Mobile"].ToString().Trim();
                this.Mobile2 = _Row["Mobile2"].ToString().Trim();
                this.Email = _Row["Email"].ToString().Trim();
                this.Remark = _Row["Remark"].ToString().Trim();
            }
        }

        /// <summary>
        /// Compares month and day only, so this is true on the person's birthday in every year.
        /// </summary>
        public virtual bool VerifyBirthday()
        {
            // A 29 February birth date matches only in leap years, and a person without a row,
            // holding MinValue, matches every 1 January.
            if (this.DateOfBirth.Month == DateTime.Today.Month && this.DateOfBirth.Day == DateTime.Today.Day) return true; else return false;
        }
        
        /// <summary>
        /// ID names the column that holds person ids. Mobile wins over Mobile2, and people with
        /// neither are skipped: ids giving 111, none and 222 return "111,222", and no usable number
        /// returns an empty string.
        /// </summary>
        public static string RetrievePhoneNos(DataTable dt, string ID = "ID")
        {
            var sb = new System.Text.StringBuilder();
            foreach (DataRow rw in dt.Rows)
            {
                var u = new Person(rw[ID].ToString());
                if (u != null)
                {
                    if (!string.IsNullOrEmpty(u.Mobile))
                    {
                        sb.AppendFormat("{0},", u.Mobile);
                    }
                    else if (!string.IsNullOrEmpty(u.Mobile2))
                    {
                        sb.AppendFormat("{0},", u.Mobile2);
                    }
                }
            }
            var s = sb.ToString().Trim();
            if (s.EndsWith(",")) s = s.Remove(s.LastIndexOf(","));
            return s;
        }
        
        public static List<string> Names(DataTable dt, string ID = "ID")
        {
            var list = new List<string>();
            list.Add("MEMBERS NAME");
            foreach (DataRow rw in dt.Rows)
            {
                var m = new Person(rw[ID].ToString());
                if (m != null)
                {
                    // A person without a row has a Name of two spaces, so trimming drops it; the
                    // list's first entry is always the header.
                    if (m.Name.Trim() != "")
                    {
                        list.Add(m.Name);
                    }
                }
            }
            return list;
        }

        public static List<string> AllPersons()
        {
            // Stores the whole table in the shared static _Table before listing; a null table
            // returns null rather than a list.
            _Table = AppVariable.dbUtil.SelectTable(_tbName);
            if (_Table != null)
            {
                return Names(_Table, "ID");
            }
            return null;
        }
    }
}
