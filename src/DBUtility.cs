/*
 * Wraps one SQL Server connection and a cached DataSet to read tables into DataTables, insert and
 * update rows through SqlDataAdapter, delete rows, build select query text, generate sequential
 * IDs, store image bytes and read and write key/value pairs in appOwner. Each method that runs a
 * command opens the shared connection only when it is closed and closes it again in finally, so
 * one connection serves every call on an instance. Read methods cache their results in ds under
 * the table name. The write paths SaveNewRow, UpdateRow and UpdateTable reload that cache before
 * changing it. Most failures come back as null, false or a string beginning "ERROR: " rather than
 * as exceptions, and success is signalled by returning savedMsg or updateMsg.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Collections.Generic;

namespace ApplicationEngine
{
    public class DBUtility
    {
        /// <summary>
        /// One connection per instance, built from the static Str. Static fields are initialised
        /// before any instance exists, so Str is already set when this initializer runs.
        /// </summary>
        private SqlConnection cn = new SqlConnection(Str);
        /// <summary>
        /// Cache of loaded tables keyed by table name; the DataTables returned by SelectTable and
        /// its overloads are the objects held here, so a later call on the same table can clear or
        /// detach a table a caller still holds.
        /// </summary>
        private DataSet ds = new DataSet();
        /// <summary>
        /// Callers such as UpdateTable and SaveImage detect success by comparing a returned string
        /// to this value, so any other string counts as failure.
        /// </summary>
        public static string savedMsg = "Data Saved Successfully";
        /// <summary>
        /// Success sentinel for the update paths, compared by value in UpdateTable and SaveImage
        /// the same way as savedMsg.
        /// </summary>
        public static string updateMsg = "Data Updated Successfully";
        private static string Str2 = "Data Source=DBHOST.example\\SQLEXPRESS;Initial Catalog=churchDB;Persist Security Info=True;User ID=sa;Password=YOUR_PASSWORD";
        private static string Str = "Data Source=DBHOST.example\\SQLEXPRESS;Initial Catalog=churchDB;Persist Security Info=True;User ID=appuser;Password=YOUR_PASSWORD";

        /// <summary>
        /// Runs any select text and returns a new table that is not stored in ds; inside this
        /// method Str is the parameter, not the static connection string.
        /// </summary>
        public DataTable FillTable(String Str)
        {
            DataTable TBL = new DataTable();
            SqlCommand myCommand = new SqlCommand(Str, cn);
            SqlDataAdapter MyDA = new SqlDataAdapter(myCommand);
            // AddWithKey also loads primary key and constraint information, which later Rows.Find
            // and Rows.Add calls rely on.
            MyDA.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            try
            {
                if (cn.State == ConnectionState.Closed) cn.Open();

                MyDA.Fill(TBL);

                return TBL;

            }
            catch (Exception e)
            {
                FileUtility.WriteToLogFile("ERROR: " + DateTime.Now + e.Message);

                // Callers must handle null, which means the query failed and the error was logged.
                return null;
            }
            finally
            {
                if (cn.State != ConnectionState.Closed) cn.Close();
            }
        }

        /// <summary>
        /// Reloads the entire table every time, which RetrieveValue, RetrieveRow, UpdateRow,
        /// GenerateID and DataExist all rely on for fresh data.
        /// </summary>
        public DataTable SelectTable(String tableName)
        {
            String Str = "select * from " + tableName;
            SqlCommand myCommand = new SqlCommand(Str, cn);
            SqlDataAdapter MyDA = new SqlDataAdapter(myCommand);
            MyDA.MissingSchemaAction = MissingSchemaAction.AddWithKey;

            try
            {
                if (cn.State == ConnectionState.Closed) cn.Open();

                // The old copy is removed rather than refilled, because Fill into an existing
                // keyed table would merge rows with the stale ones instead of replacing them.
                if (ds.Tables[tableName] != null) ds.Tables.Remove(tableName);
                MyDA.Fill(ds, tableName);

                return ds.Tables[tableName];

            }
            catch (Exception ee)
            {

                FileUtility.WriteToLogFile("ERROR: " + DateTime.Now + ee.Message);

                return null;

            }
            finally
            {
                if (cn.State != ConnectionState.Closed) cn.Close();
            }

        }

        /// <summary>
        /// Selects only the listed columns; for columns {"Name","Age"} and table T the query
        /// becomes "select [Name],[Age] from T". An empty list yields "select  from T", which fails
        /// and returns null.
        /// </summary>
        public DataTable SelectTable(String tableName, ArrayList columns)
        {

            StringBuilder SB = new StringBuilder();

            foreach (Object o in columns)
            {
                SB.AppendFormat("[{0}],", o.ToString());
            }

            String cm = SB.ToString();

            // Drops the comma left after the last bracketed column.
            if (cm.EndsWith(",")) cm = cm.Remove(cm.Length - 1);


            String Str = "select " + cm + " from " + tableName;

            SqlCommand myCommand = new SqlCommand(Str, cn);
            SqlDataAdapter MyDA = new SqlDataAdapter(myCommand);
            MyDA.MissingSchemaAction = MissingSchemaAction.AddWithKey;

            // DataTableCollection.Remove throws when the name is not cached, so the first call for
            // a table logs an error here and then continues to the Fill.
            try
            {
                ds.Tables.Remove(tableName);
            }
            catch (Exception ex)
            {
                FileUtility.WriteToLogFile("ERROR: " + DateTime.Now + ex.Message);
            }
            // No explicit Open here; SqlDataAdapter.Fill opens a closed connection itself and
            // closes it again afterwards.
            try
            {
                MyDA.Fill(ds, tableName);

                return ds.Tables[tableName];

            }
            catch (Exception ee)
            {
                FileUtility.WriteToLogFile("ERROR: " + DateTime.Now + ee.Message);
                return null;
            }

        }

        /// <summary>
        /// Returns the rows where column equals value; value is sent as a parameter, and null is
        /// sent as an empty string.
        /// </summary>
        public DataTable  SelectTable(String tableName,String column,String  value)
        {
            String Str = "select * from " + tableName + " where " + column + "=@value";
            SqlCommand myCommand = new SqlCommand(Str, cn);
            myCommand.Parameters.AddWithValue("@value", value ?? "");
            SqlDataAdapter MyDA = new SqlDataAdapter(myCommand);
            MyDA.MissingSchemaAction = MissingSchemaAction.AddWithKey;

            try
            {
                // Rows are cleared but the cached table object and its schema are kept, so a table
                // returned by an earlier call is emptied and refilled with the new result.
                if(ds.Tables[tableName]!=null)
                {
                ds.Tables[tableName].Rows.Clear();
                }
                
                MyDA.Fill(ds, tableName);

                return ds.Tables[tableName];


            }
            catch (Exception ee)
            {

                FileUtility.WriteToLogFile("ERROR: " + DateTime.Now + ee.Message);

                return null;

            }
        }

        public DataTable SelectTable(String tableName, String column, String value, String column2, String value2, Boolean ANDcolumn = true)
        {
            String Str;
            if(ANDcolumn)
            Str = "select * from " + tableName + " where " + column + "=@value and " + column2 + "=@value2";
            else
            Str = "select * from " + tableName + " where " + column + "=@value or " + column2 + "=@value2";

            SqlCommand myCommand = new SqlCommand(Str, cn);
            myCommand.Parameters.AddWithValue("@value", value ?? "");
            myCommand.Parameters.AddWithValue("@value2", value2 ?? "");
            SqlDataAdapter MyDA = new SqlDataAdapter(myCommand);
            MyDA.MissingSchemaAction = MissingSchemaAction.AddWithKey;

            try
            {
                if (ds.Tables[tableName] != null)
                {
                    ds.Tables[tableName].Rows.Clear();
                }

                MyDA.Fill(ds, tableName);

                return ds.Tables[tableName];


            }
            catch (Exception ee)
            {

                FileUtility.WriteToLogFile("ERROR: " + DateTime.Now + ee.Message);

                return null;

            }
        }

        /// <summary>
        /// Filters in memory without touching the database and returns a copy. For column "City"
        /// and value O'Hare the filter becomes City='O''Hare'. The value is always compared as a
        /// quoted string literal.
        /// </summary>
        public DataTable FilterDataTable<T>(DataTable Source,String column, T value)
        {
           DataView dv=new  DataView(Source);
           dv.RowFilter = column + "='" + value.ToString().Replace("'", "''") + "'";
           DataTable table = dv.ToTable(); 
           return table;

        }

        /// <summary>
        /// Linear scan of a freshly loaded table that returns the first match. Stored values are
        /// trimmed but searchValue is not, so a padded search value never matches. Returns null
        /// when nothing matches or the table could not be loaded.
        /// </summary>
        public string RetrieveValue(String tableName, String ColumnName,String Column2Retrieve,String searchValue)
        {

            DataTable TBL = SelectTable(tableName);

            if (TBL != null)
            {
                foreach (DataRow r in TBL.Rows)
                {
                    if (r[ColumnName].ToString().Trim() == searchValue)
                    {
                        return r[Column2Retrieve].ToString();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Like RetrieveValue but trims both sides and returns the whole row; searchValue must not
        /// be null, because Trim is called on it.
        /// </summary>
        public DataRow RetrieveRow(String tableName, String ColumnName, String searchValue)
        {

            DataTable TBL = SelectTable(tableName);

            if (TBL != null)
            {
                foreach (DataRow r in TBL.Rows)
                {
                    if (r[ColumnName].ToString().Trim() == searchValue.Trim())
                    {
                        return r ;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Inserts one row built from RD, whose keys are column names. Returns savedMsg on success
        /// or an "ERROR: " string.
        /// </summary>
        public String SaveNewRow(String tableName, HybridDictionary RD)
        {

            DataRow r;
            String Str = "select * from " + tableName;
            SqlCommand myCommand = new SqlCommand(Str, cn);
            SqlDataAdapter MyDA = new SqlDataAdapter(myCommand);
            MyDA.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            if (ds.Tables[tableName] != null) ds.Tables.Remove(tableName);
            // This Fill is outside any try, so a bad table name or connection failure throws to
            // the caller instead of returning an ERROR string.
            MyDA.Fill(ds, tableName);

            r = ds.Tables[tableName].NewRow();

            try
            {
                LoadRowData(ref r, RD);
                // Rows.Add enforces the key loaded by AddWithKey, so a duplicate primary key
                // throws here and is reported before anything is sent to the database.
                ds.Tables[tableName].Rows.Add(r);
            }
            catch (Exception e)
            {
                return ("ERROR: " + e.Message);
            }

            SqlCommandBuilder cb = new SqlCommandBuilder(MyDA);
            // Forces the builder to generate the INSERT now. Update then sends only the row added
            // above, because the rows loaded by Fill are unchanged.
            cb.GetInsertCommand();

            try
            {
                if (cn.State == ConnectionState.Closed) cn.Open();
                MyDA.Update(ds, tableName);
                return savedMsg;
            }
            catch (Exception e)
            {
                return ("ERROR: " + e.Message);
            }
            finally
            {
                if (cn.State != ConnectionState.Closed) cn.Close();
            }
        }

        /// <summary>
        /// Copies each dictionary entry into the column of the same name. An unknown column or a
        /// wrong type throws after the earlier entries have already been assigned; the error is
        /// logged and rethrown to the caller.
        /// </summary>
        public void LoadRowData(ref DataRow DR, HybridDictionary HT)
        {

            try
            {
                foreach (DictionaryEntry item in HT)
                {
                    DR[item.Key.ToString()] = item.Value;
                }
            }
            catch (Exception e)
            {
                FileUtility.WriteToLogFile("ERROR: " + DateTime.Now + e.Message);
                throw;
            }
        }

        /// <summary>
        /// The UPDATE text is built entirely by LoadUpdateRowData from RD and the key values. The
        /// DataRow found below is only modified so that SqlDataAdapter.Update has a Modified row
        /// and runs that fixed command once.
        /// </summary>
        public String UpdateRow(String tableName, HybridDictionary RD, String[] PKcolumn, String[] PKvalue)
        {

            DataRow r;
            SqlDataAdapter SQLDA = new SqlDataAdapter();
            SQLDA.UpdateCommand = new SqlCommand(LoadUpdateRowData(tableName, RD, PKcolumn, PKvalue), cn);
            int n = 0;
            // byte[] values become parameters @p0, @p1… in the order RD enumerates them, the same
            // order LoadUpdateRowData uses when it writes the placeholders, so names and values
            // line up.
            foreach (DictionaryEntry item in RD)
                if (item.Value is byte[]) SQLDA.UpdateCommand.Parameters.AddWithValue("@p" + n++, item.Value);
            DataTable DT = SelectTable(tableName);

            if (DT != null)
            {
                DataColumn[] DC = new DataColumn[PKcolumn.Length];

                for (short i = 0; i < PKcolumn.Length; i++)
                {
                    DC[i] = DT.Columns[PKcolumn[i].Trim()];
                }

                // The primary key is rebuilt from PKcolumn so that Rows.Find can match PKvalue,
                // whose entries must be in the same order as the key columns.
                DT.PrimaryKey = DC;

                try
                {
                    // Find returns null when no row matches; the null row then makes LoadRowData
                    // throw, and that is reported as an ERROR string below.
                    r = DT.Rows.Find(PKvalue);

                }
                catch (Exception e)
                {
                    return ("ERROR: " + e.Message);
                }
            }
            else
            {
                return "Table not found";
            }

            DataRow[] ARR = { r };

            try
            {
                LoadRowData(ref r, RD);
                if (cn.State == ConnectionState.Closed) cn.Open();
                SQLDA.Update(ARR);
                return updateMsg;
            }
            catch (Exception e)
            {
                return ("ERROR: " + e.Message);
            }
            finally
            {
                if (cn.State != ConnectionState.Closed) cn.Close();
            }
        }

        /// <summary>
        /// Sets one column on the rows where PKcolumn equals PKvalue. The affected-row count is
        /// ignored, so updateMsg is returned even when no row matched.
        /// </summary>
        public String UpdateRow(String tableName, String col, String val, String PKcolumn, String PKvalue)
        {

            SqlDataAdapter SQLDA = new SqlDataAdapter();
            SQLDA.UpdateCommand = new SqlCommand(LoadOneRowData(tableName, col, val,PKcolumn,PKvalue), cn);

            try
            {
                if (cn.State == ConnectionState.Closed) cn.Open();
                SQLDA.UpdateCommand.ExecuteNonQuery();
                return updateMsg;
            }
            catch (Exception e)
            {
                return ("ERROR: " + e.Message);
            }
            finally
            {
                if (cn.State != ConnectionState.Closed) cn.Close();
            }
        }

        public string LoadUpdateRowData(string tableName, HybridDictionary HT, String[] PKcolumn, String[] PKvalue)
        {
            StringBuilder SB = new StringBuilder();
            SB.AppendFormat("update [{0}] set ", tableName);

            int n = 0;
            foreach (DictionaryEntry item in HT)
            {
                if (item.Value is byte[])
                    SB.AppendFormat("[{0}]=@p{1},", item.Key.ToString(), n++);
                else if (item.Value != null)
                    SB.AppendFormat("[{0}]='{1}',",item.Key.ToString(),EscapeLiteral(item.Value));
            }

            // Drops the comma after the last assignment.
            SB.Remove(SB.Length - 1, 1);
            SB.Append(" where ");

            for (int i = 0; i < PKcolumn.Length ; i++)
            {
                // Each key condition ends in " and"; with two keys the text reads "[A]='1'
                // and[B]='2' and", and the brackets keep it parseable.
                SB.AppendFormat("[{0}]='{1}' and", PKcolumn[i], EscapeLiteral(PKvalue[i]));
            }
           
            string col = SB.ToString(); 
            if(col.EndsWith("and"))
            {
                // LastIndexOf("a") finds the a of the final "and", and Remove cuts those three
                // letters, leaving a trailing space.
                int st=col.LastIndexOf("a");
                col=col.Remove(st, 3);
            }

            return col;
            
        }

        public string LoadOneRowData(string tableName, String col, String val, String PKcolumn, String PKvalue)
        {
            string Str;
                   
            // Table and column names go in unbracketed and as given; only the two values are
            // quoted and escaped.
            Str = "update " + tableName + " set " + col + "='" + EscapeLiteral(val) + "' where " + PKcolumn + " = '" + EscapeLiteral(PKvalue) + "'";

            return Str;

        }

        /// <summary>
        /// Turns null into an empty string and doubles single quotes, so O'Neil becomes O''Neil
        /// inside a '…' literal.
        /// </summary>
        private static string EscapeLiteral(object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Returns true only when at least one row was deleted. Zero matches or a logged error both
        /// give false.
        /// </summary>
        public bool DeleteRow(String tableName, String column, String value)
        {

            String Str = "delete from " + tableName + " where " + column + "=@value";
            SqlCommand myCommand = new SqlCommand(Str, cn);
            myCommand.Parameters.AddWithValue("@value", value ?? "");

            try
            {
                if (cn.State == ConnectionState.Closed) cn.Open();
                int i = myCommand.ExecuteNonQuery();
                if (i > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ee)
            {
                FileUtility.WriteToLogFile("ERROR: " + DateTime.Now + ee.Message);
                return false;
            }
            finally
            {
                if (cn.State != ConnectionState.Closed) cn.Close();
            }
        }

        /// <summary>
        /// Bulk insert of every row in TB, sent in one Update after all rows are added to the
        /// cache.
        /// </summary>
        public String SaveNewTable(String tableName, DataTable TB)
        {
            DataRow r;

            if (ds.Tables[tableName] != null)
            {
                // Cached rows are cleared so that Fill reloads the current data into the existing
                // table and schema.
                ds.Tables[tableName].Rows.Clear();

            }
            String Str = "select * from " + tableName;
            SqlCommand myCommand = new SqlCommand(Str, cn);
            SqlDataAdapter MyDA = new SqlDataAdapter(myCommand);
            MyDA.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            MyDA.Fill(ds, tableName);


            foreach (DataRow RW in TB.Rows)
            {

                r = ds.Tables[tableName].NewRow();
                for (int i = 0; i < TB.Columns.Count; i++)
                {
                    // Copies by column position, so TB's columns must be in the same order as the
                    // database table's, starting at the first column.
                    r[i] = RW[i];
                }

                try
                {
                    ds.Tables[tableName].Rows.Add(r);
                }
                catch (Exception e)
                {
                    return ("ERROR: " + e.Message);
                }
               

            }

            SqlCommandBuilder cb = new SqlCommandBuilder(MyDA);
            cb.GetInsertCommand();

            try
            {
                if (cn.State == ConnectionState.Closed) cn.Open();
                MyDA.Update(ds, tableName);
                return savedMsg;
            }
            catch (Exception e)
            {
                return ("ERROR: " + e.Message);
            }
            finally
            {
                if (cn.State != ConnectionState.Closed) cn.Close();
            }
        }

        /// <summary>
        /// Upserts each row of TB, keyed only on PKcolumn[0]. Each result string is written to
        /// LogFileName, and the method stops with false at the first failure. Rows already handled
        /// stay committed.
        /// </summary>
        public bool UpdateTable(String tableName, DataTable TB, String[] PKcolumn, String LogFileName)
        {
            if (ds.Tables[tableName] != null) ds.Tables[tableName].Rows.Clear();

            HybridDictionary HT = new HybridDictionary();

            // HoldData is a snapshot taken once, so rows inserted earlier in this loop are not
            // seen as existing; a key that appears twice in TB goes down the insert path both
            // times.
            DataTable HoldData = SelectTable(tableName);

            Boolean isNew = true;

            foreach (DataRow RW in TB.Rows)
            {

                for (int i = 0; i < TB.Columns.Count; i++)
                {
                    // HT is reused across rows; every column of TB is rewritten for each row, so
                    // no stale value remains.
                    HT[TB.Columns[i].ColumnName] = RW[i];
                }

                if (HoldData != null)
                {
                    foreach (DataRow rw in HoldData.Rows)
                    {
                        if (RW[PKcolumn[0]].ToString().Trim() == rw[PKcolumn[0]].ToString().Trim())
                        {
                            isNew = false;
                            break;
                        }
                    }
                }

                Boolean openAfterCreation = false;

                if (isNew)
                {
                    String R = SaveNewRow(tableName, HT);
                    FileUtility.WriteToFile(LogFileName, R, ref openAfterCreation);
                    if (R != savedMsg) return false;

                }
                else
                {
                    String[] pkv = { RW[PKcolumn[0]].ToString() };
                    String R2 = UpdateRow(tableName, HT, PKcolumn, pkv);
                    FileUtility.WriteToFile(LogFileName, R2, ref openAfterCreation);

                    if (R2 != updateMsg) return false;
                }

                // Resets the flag for the next row, since the match above only ever sets it to
                // false.
                isNew = true;

            }

            return true;

        }

        /// <summary>
        /// Sort takes DataView syntax such as "Name DESC"; the sorted copy is named TBName.
        /// </summary>
        public DataTable SortDataTable(DataTable DT,string DCName,string TBName="trans")
        {
            DataView dv = new DataView(DT); 
            dv.Sort = DCName; 
            DataTable TBL  = dv.ToTable(TBName);
            return TBL;


        }

        #region GenerateID. 

        /// <summary>
        /// Example: prefix "M", MinLength 4, useRowCount true and 12 rows start at 13 and give
        /// "M0013"; if that value is already in col, it tries M0014 and so on. With useRowCount
        /// false probing starts at 1, so the first gap is reused.
        /// </summary>
        public String GenerateID(String tableName,string col,String prefix,bool useRowCount,short MinLength)
        {

            DataTable Tb = SelectTable(tableName);

            Int32 NewIntID = 0;
            String ID= "";

            if (Tb != null)
            {
                if (useRowCount)
                {
                    NewIntID = Tb.Rows.Count +1;
                }
                else
                {
                    NewIntID = 1;
                }

                while (true)
                {
                    // getIDLength returns a run of zeros such as "0000", used as a format string
                    // that pads the number to at least MinLength digits.
                    ID = prefix.Trim() + NewIntID.ToString(getIDLength(MinLength));

                    bool exists = false;
                    foreach (DataRow DR in Tb.Rows)
                    {
                        if (DR[col].ToString().Trim() == ID.Trim())
                        {
                            exists = true;
                            break;
                        }
                    }
                    if (exists)
                    {
                        NewIntID++;
                        continue;
                    }
                    break;
                }

                if (ID.Length > 20)
                {
                    // Longer IDs keep their last 20 characters, so the digits survive and the
                    // front of the prefix is cut.
                    ID = ID.Substring(ID.Length - 20);
                }

                return ID;

            }
            else
            {
                // Fixed fallback returned when the table could not be loaded; callers get a
                // string, not null.
                return "XXXXXXX";
            }

        }

        private string getIDLength(short L)
        {
            StringBuilder SB = new StringBuilder();
            for (int i = 0; i < L; i++)
                SB.Append("0");
            return SB.ToString().Trim();

        }
        #endregion


        #region queryString

        /// <summary>
        /// Brackets each column name and removes the final comma. For an empty list LastIndexOf
        /// returns -1 and Remove throws, which is logged as a warning, and an empty string is
        /// returned.
        /// </summary>
        private string FormatColumn(List<string> items)
        {
           StringBuilder SB=new StringBuilder();
            foreach (string  item in items)
	        {
		         SB.AppendFormat("[{0}],",item);
	        }
            string x=SB.ToString();
            try
            {
            x=x.Remove(x.LastIndexOf(',')); 
            }
              catch (Exception ex)
            {
              FileUtility.WriteToLogFile("Warning: " + DateTime.Now.ToString() + ex.Message);
            }
            return x;
        }
          
          
        

        public String CreateQueryString(string tbName, List<string> Columns)
        {
            string query;
            query = "select " + FormatColumn(Columns) + " from " + tbName;

            return query;

        }

        /// <summary>
        /// opr is inserted verbatim. "like" wraps the value as '%value%'; any other operator sits
        /// directly before the quote, so "=" with Bob gives "where [Name] ='Bob'".
        /// </summary>
        public String CreateQueryString(string tbName, List<string> Columns, string wColumn, string wValue, string opr, Boolean isMemberShip)
        {
            string query;

            if (opr == "like")
            {
                query = "select " + FormatColumn(Columns) + " from " + tbName + " where [" + wColumn + "] " + opr + " '%" + EscapeLiteral(wValue) + "%'";
            }
            else
            {
                query = "select " + FormatColumn(Columns) + " from " + tbName + " where [" + wColumn + "] " + opr + "'" + EscapeLiteral(wValue) + "'";
            }

            return query;

        }

        public String CreateQueryString(string tbName, List<string> Columns,string whereColumn, string value,string opr)
        {
            string query;
            if (opr == "like")
            {
                query = "select " + FormatColumn(Columns) + " from " + tbName + " where [" + whereColumn + "] " + opr + " '%" + EscapeLiteral(value) + "%'";
            }
            else
            {
                query = "select " + FormatColumn(Columns) + " from " + tbName + " where [" + whereColumn + "] " + opr + "'" + EscapeLiteral(value)  + "'";
            }
            return query;
        }

        /// <summary>
        /// Same as the previous overload with an extra equality on memColumn joined by AND, for
        /// example "where [Name] like '%Bo%' and [MemberID]='7'".
        /// </summary>
        public String CreateQueryString(string tbName, List<string> Columns, string whereColumn, string value, string memColumn, string memIDvalue, string opr)
        {
            string query;
            if (opr == "like")
            {
                query = "select " + FormatColumn(Columns) + " from " + tbName + " where [" + whereColumn + "] " + opr + " '%" + EscapeLiteral(value) + "%' and [" + memColumn + "]='" + EscapeLiteral(memIDvalue) + "'";
            }
            else
            {
                query = "select " + FormatColumn(Columns) + " from " + tbName + " where [" + whereColumn + "] " + opr + "'" + EscapeLiteral(value) + "' and [" + memColumn + "]='" + EscapeLiteral(memIDvalue) + "'";
            }
            return query;
        }
         #endregion

        #region images
        public String SaveImage(string tbName, string ImgColumname, string ImgPath, string PKColumn, string PKvalue, bool IsNew = true)
        {
            HybridDictionary HD = new HybridDictionary();
            HD[PKColumn] = PKvalue;
            HD[ImgColumname] = ConvertImageToStream(ImgPath);
            // An unreadable file is reported before any database work happens.
            if (HD[ImgColumname] == null) return "ERROR: Cannot read the image " + ImgPath;

            string res;
            if (IsNew)
            {
                 res = SaveNewRow(tbName, HD);

                if (res == savedMsg)
                {
                    return savedMsg;
                }
                else
                {
                    FileUtility.WriteToLogFile(res);
                  return res;
                }
              
            }
            else
            {
                string[] Cols = { PKColumn };
                string[] Values = { PKvalue };
                 res = UpdateRow(tbName, HD, Cols, Values);
                 if (res == updateMsg)
                 {
                     return updateMsg;
                 }
                 else
                 {
                     FileUtility.WriteToLogFile(res);
                     return res;
                 }
               
            }

        }

        /// <summary>
        /// Reads the whole file into memory with one Read call. On any error it logs the message
        /// and returns null.
        /// </summary>
        private byte[] ConvertImageToStream(string path)
        {
            try
            {
                FileStream fs = new FileStream(path , FileMode.Open);
                byte[] imgbyte = new byte[fs.Length];
                fs.Read(imgbyte, 0, (int)fs.Length);
                fs.Close();
                return imgbyte;
            }
            catch(Exception ex)
            {
                FileUtility.WriteToLogFile(ex.Message);
                return null ;
            }
        }
        #endregion

        #region recordsets

        /// <summary>
        /// checks if a value exists in a column of a table
        /// </summary>
        public Boolean DataExist(String tbName, String column, String value)
        {
            // Value must not be null, because Trim is called on it below; comparison is exact
            // after trimming both sides.
            DataTable TBL = SelectTable(tbName);
            if (TBL == null)
            {
                return false;
            }

            foreach (DataRow r in TBL.Rows)
            {
                if (r[column].ToString().Trim() == value.Trim())
                {
                    //if value exist
                    return true;
                }
            }

            //if value doesnt exist
            return false;



            
        }

        #endregion

        #region members

        /// <summary>
        /// Adds a key/value pair to appOwner. Any error, including a rejected duplicate, gives
        /// false without logging.
        /// </summary>
        public bool Insert(string Datakey, string value)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "INSERT into [appOwner] (Datakey, Value) VALUES (@Datakey, @Value)";
            cmd.Parameters.AddWithValue("@Datakey", Datakey ?? "");
            cmd.Parameters.AddWithValue("@Value", value ?? "");
            cmd.Connection = cn;
            try
            {
                if (cn.State != ConnectionState.Open) cn.Open(); cmd.ExecuteNonQuery(); return true;
            }
            catch (Exception)
            {
                return false;

            }
            finally
            {
                if (cn.State != ConnectionState.Closed) cn.Close();
            }
        }


        /// <summary>
        /// Returns true even when no row has that Datakey, because the affected-row count is not
        /// checked.
        /// </summary>
        public bool Update(string Datakey, string value)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "UPDATE [appOwner] SET Value= @Value where Datakey =@Datakey";
            cmd.Parameters.AddWithValue("@Value", value ?? "");
            cmd.Parameters.AddWithValue("@Datakey", Datakey ?? "");
            cmd.Connection = cn;
            try
            {
                if (cn.State != ConnectionState.Open) cn.Open(); cmd.ExecuteNonQuery(); return true;
            }
            catch
            {
                return false;

            }
            finally
            {
                if (cn.State != ConnectionState.Closed) cn.Close();
            }
        }

        /// <summary>
        /// Stored keys are trimmed before comparison, and the first matching Value is returned;
        /// returns null when the key is absent.
        /// </summary>
        public string Retrieve(string Datakey)
        {
            return this.RetrieveValue("appOwner", "Datakey", "Value", Datakey);
        }

        #endregion

        #region create table
        /// <summary>
        /// Runs any non-query text, not only CREATE statements; returns false on any error without
        /// logging.
        /// </summary>
        public bool CreateTable(string createString)
        {
            SqlCommand cmd = new SqlCommand(createString, cn);           
            try
            {
                 if (cn.State != ConnectionState.Open) cn.Open(); cmd.ExecuteNonQuery(); return true;
            }
            catch
            {
                return false;

            }
            finally
            {
                if (cn.State != ConnectionState.Closed) cn.Close();
            }

        }
        #endregion

    }
}
