/*
 * Reads and writes tables in one password-protected Jet OLE DB database file through a single
 * OleDbConnection per instance and a DataSet that every instance shares. Reads refill a table in
 * that DataSet by name and return it, so a DataTable from an earlier call may be emptied or
 * replaced by a later one. Writes either build SQL text and run it directly, or load the table,
 * change rows in memory and push them back through a data adapter. Most methods open the
 * connection only when it is closed and close it in finally, and they report failure by returning
 * null, false or an "ERROR: " string instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Collections;
using System.Collections.Specialized;
using System.Data.Odbc;
using System.IO;

namespace ApplicationEngine
{
    public class DBUtility4Access
    {
        /// <summary>
        /// Closes the instance connection if any call left it open; calling it when already closed
        /// does nothing.
        /// </summary>
        public void CloseConnection()
        {
            if (cn.State != ConnectionState.Closed) cn.Close();
        }

        #region File types
        /// <summary>
        /// Static, so every instance reads and writes the same named tables; a table returned by
        /// one call can be cleared or removed by the next call that uses that name.
        /// </summary>
        private static DataSet ds = new DataSet();
        /// <summary>
        /// The database file path is fixed once, when the type is first used, from
        /// ThisApplication.DataDirectory.
        /// </summary>
        private static string filename = ThisApplication.DataDirectory + @"ChurchDB.mdb";
        public static string Str = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filename + ";Jet OLEDB:Database Password=YOUR_DB_PASSWORD";
        /// <summary>
        /// One connection per instance, shared by every method of that instance; methods reopen it
        /// on demand and close it in finally.
        /// </summary>
        private OleDbConnection cn = new OleDbConnection(Str);
        #endregion

        /// <summary>
        /// The parameter Str hides the static connection string; here it is the full SQL text, run
        /// as given. With AddWithKey the result also carries the primary key read from the
        /// database, and on any error the message is logged and null is returned.
        /// </summary>
        public DataTable FillTable(string Str)
        {
            DataTable DT = new DataTable();
            OleDbCommand myCommand = new OleDbCommand(Str, cn);
            OleDbDataAdapter myAdapter = new OleDbDataAdapter(myCommand);

            myAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            try
            {
                if (cn.State == ConnectionState.Closed) cn.Open();
                myAdapter.Fill(DT);
                return DT;
            }
            catch (Exception ex)
            {
                FileUtility.WriteToLogFile("ERROR: " + DateTime.Now + ex.Message);
                return null;
            }
            finally
            {
                if (cn.State != ConnectionState.Closed) cn.Close();
            }

        }
        /// <summary>
        /// Removes any earlier copy of the table from the shared DataSet before filling, so the
        /// schema and rows are reloaded from scratch rather than appended.
        /// </summary>
        public DataTable SelectTable(String tableName) //Work for one table only//
        {
            string SQL;
            SQL = "select * from [" + tableName + "]";
            OleDbCommand myCommand = new OleDbCommand(SQL, cn);
            OleDbDataAdapter myAdapter = new OleDbDataAdapter(myCommand);
            myAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;

            try
            {
                if (cn.State == ConnectionState.Closed) cn.Open();

                if (ds.Tables[tableName] != null) ds.Tables.Remove(tableName);
                myAdapter.Fill(ds, tableName);
                return ds.Tables[tableName];
            }
            catch (Exception ex)
            {
                FileUtility.WriteToLogFile("ERROR: " + DateTime.Now + ex.Message);
                return null;
            }
            finally
            {
                if (cn.State != ConnectionState.Closed) cn.Close();
            }
        }
        /// <summary>
        /// Builds a bracketed column list, e.g. columns Name and Age give "select [Name],[Age] from
        /// [T]". The connection is not opened here; the adapter's Fill opens and closes a closed
        /// connection by itself.
        /// </summary>
        public DataTable SelectTable(String tableName, ArrayList columns)//Work for one table only//
        {
            StringBuilder sb = new StringBuilder();
            foreach (Object col in columns)
            {
                sb.AppendFormat("[{0}],", col.ToString());
            }
            string fCol = sb.ToString();
            if (fCol.EndsWith(",")) fCol = fCol.Remove(fCol.Length - 1);
            string SQL;
            SQL = "select " + fCol + " from [" + tableName + "]";
            OleDbCommand myCommand = new OleDbCommand(SQL, cn);
            OleDbDataAdapter myAdapter = new OleDbDataAdapter(myCommand);
            myAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            try
            {
                // Remove throws when the table is not yet in the DataSet; that case is logged and
                // the fill still runs.
                ds.Tables.Remove(tableName);
            }
            catch (Exception ex)
            {
                FileUtility.WriteToLogFile("ERROR: " + DateTime.Now + ex.Message);
            }
            try
            {
                myAdapter.Fill(ds, tableName);
                return ds.Tables[tableName];
            }
            catch (Exception ex)
            {
                FileUtility.WriteToLogFile("ERROR: " + DateTime.Now + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// The value is passed as a positional OleDb parameter, and null becomes an empty string.
        /// Existing rows are cleared but the table and its schema are kept, so Fill appends only
        /// the matching rows.
        /// </summary>
        public DataTable SelectTable(String tableName, String column, String value)
        {
            string SQL;
            SQL = "select * from [" + tableName + "] where [" + column + "] =?";
            OleDbCommand myCommand = new OleDbCommand(SQL, cn);
            myCommand.Parameters.AddWithValue("?", value ?? "");
            OleDbDataAdapter myAdapter = new OleDbDataAdapter(myCommand);
            myAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;

            try
            {
                if (ds.Tables[tableName] != null)
                {
                    ds.Tables[tableName].Rows.Clear();
                }
                myAdapter.Fill(ds, tableName);
                return ds.Tables[tableName];
            }
            catch (Exception ex)
            {
                FileUtility.WriteToLogFile("ERROR: " + DateTime.Now + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// ANDcolumn picks whether both conditions must hold or either one. OleDb binds "?" by
        /// position, so value must be added before value2 to match column before column2.
        /// </summary>
        public DataTable SelectTable(String tableName, String column, String value, String column2, String value2, bool ANDcolumn = true)
        {
            string SQL;
            if (ANDcolumn)
            {
                SQL = "select * from [" + tableName + "] where [" + column + "] =? and [" + column2 + "]=?";
            }
            else
                SQL = "select * from [" + tableName + "] where [" + column + "]=? or [" + column2 + "]=?";
            OleDbCommand myCommand = new OleDbCommand(SQL, cn);
            myCommand.Parameters.AddWithValue("?", value ?? "");
            myCommand.Parameters.AddWithValue("?", value2 ?? "");
            OleDbDataAdapter myAdapter = new OleDbDataAdapter(myCommand);
            myAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;

            try
            {
                if (ds.Tables[tableName] != null)
                {
                    ds.Tables[tableName].Rows.Clear();
                }
                myAdapter.Fill(ds, tableName);
                return ds.Tables[tableName];
            }
            catch (Exception ex)
            {
                FileUtility.WriteToLogFile("ERROR: " + DateTime.Now + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Filters in memory with a DataView expression; single quotes in the value are doubled, so
        /// O'Neil becomes 'O''Neil'. The value is always compared as quoted text, and the result is
        /// a new table.
        /// </summary>
        public DataTable FilterDataTable<T>(DataTable Source, string column, T value)
        {
            DataView dv = new DataView(Source);
            dv.RowFilter = "[" + column + "]='" + value.ToString().Replace("'", "''") + "'";
            DataTable dtFiltered = dv.ToTable();
            return dtFiltered;
        }
        /// <summary>
        /// Reloads the whole table, then returns the Column2Retrieve text of the first row whose
        /// trimmed ColumnName cell equals searchValue. searchValue itself is not trimmed. Returns
        /// null when the table cannot be read or no row matches.
        /// </summary>
        public string RetrieveValue(string tableName, string ColumnName, string Column2Retrieve, string searchValue)
        {
            DataTable myTable = SelectTable(tableName);
            if (myTable != null)
            {
                foreach (DataRow DR in myTable.Rows)
                {
                    if (DR[ColumnName].ToString().Trim() == searchValue)
                    {
                        return DR[Column2Retrieve].ToString();
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Same scan as RetrieveValue, but both sides are trimmed and the whole row is returned. A
        /// null searchValue never matches.
        /// </summary>
        public DataRow RetrieveRow(string tableName, string ColumnName, string searchValue)
        {
            DataTable myTable = SelectTable(tableName);
            if (myTable != null)
            {
                foreach (DataRow DR in myTable.Rows)
                {
                    if (searchValue != null)
                    {
                        if (DR[ColumnName].ToString().Trim() == searchValue.Trim())
                        {
                            return DR;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Reloads the full table into the shared DataSet and adds one new row from RD, whose keys
        /// are column names. The command builder then supplies an INSERT command. Update sends only
        /// rows in the Added state, so only the new row is written. Returns savedMsg on success,
        /// which callers compare against.
        /// </summary>
        public string SaveNewRow(String tableName, HybridDictionary RD)
        {
            string SQL;
            SQL = "select * from [" + tableName + "]";
            OleDbCommand myCommand = new OleDbCommand(SQL, cn);
            OleDbDataAdapter myAdapter = new OleDbDataAdapter(myCommand);
            myAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;

            // Dropping the old copy keeps Fill from appending duplicate rows before the new row is
            // added.
            if (ds.Tables[tableName] != null) ds.Tables.Remove(tableName);
            myAdapter.Fill(ds, tableName);

            DataRow NDR = ds.Tables[tableName].NewRow();
            try
            {
                LoadRowData(ref NDR, RD);
                ds.Tables[tableName].Rows.Add(NDR);
            }
            catch (Exception ex)
            {
                return "ERROR: " + ex.Message;
            }

            // Bracket quoting lets table and column names that contain spaces or reserved words
            // work in the generated INSERT.
            OleDbCommandBuilder cb = new OleDbCommandBuilder(myAdapter);
            cb.QuotePrefix = "[";
            cb.QuoteSuffix = "]";

            cb.GetInsertCommand();
            try
            {
                if (cn.State == ConnectionState.Closed) cn.Open();
                myAdapter.Update(ds, tableName);
                return savedMsg;
            }
            catch (Exception ex)
            {
                return "ERROR: " + ex.Message;
            }
            finally
            {
                if (cn.State != ConnectionState.Closed) cn.Close();
            }
        }
        /// <summary>
        /// Copies each dictionary entry into the column of the same name. An unknown column or an
        /// incompatible value throws; the error is logged and rethrown, so callers turn it into an
        /// "ERROR: " result.
        /// </summary>
        public void LoadRowData(ref DataRow DR, HybridDictionary HT)
        {
            try
            {
                foreach (DictionaryEntry HE in HT)
                {
                    DR[HE.Key.ToString()] = HE.Value;
                }
            }
            catch (Exception ex)
            {
                FileUtility.WriteToLogFile("ERROR: " + DateTime.Now + ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Builds the UPDATE text with literal values, loads the table, makes PKcolumn its primary
        /// key and finds the row by PKvalue, whose order must match PKcolumn. Changing that row
        /// marks it Modified, so the adapter runs the prebuilt UpdateCommand for it.
        /// </summary>
        public string UpdateRow(String tableName, HybridDictionary RD, string[] PKcolumn, string[] PKvalue)
        {
            DataRow DR;
            OleDbDataAdapter UpdMyAdapter = new OleDbDataAdapter();
            UpdMyAdapter.UpdateCommand = new OleDbCommand(LoadUpdateRowData(tableName, RD, PKcolumn, PKvalue), cn);
            // Byte arrays become "?" placeholders in LoadUpdateRowData. Both loops walk the same
            // dictionary in the same order, so the parameters line up with the placeholders by
            // position.
            foreach (DictionaryEntry HE in RD)
                if (HE.Value is byte[]) UpdMyAdapter.UpdateCommand.Parameters.AddWithValue("?", HE.Value);

            DataTable TB = SelectTable(tableName);
            if (TB != null)
            {
                DataColumn[] PKColumns = new DataColumn[PKcolumn.Length];
                for (short i = 0; i < PKcolumn.Length; i++)
                {
                    PKColumns[i] = TB.Columns[PKcolumn[i].Trim()];
                }
                TB.PrimaryKey = PKColumns;
                // Find throws when the number of key values differs from the number of key
                // columns; that is returned as an error string.
                try { DR = TB.Rows.Find(PKvalue); }
                catch (Exception ex)
                { return "ERROR: " + ex.Message; }
            }
            else { return "Table not found"; }

            DataRow[] Rows = new DataRow[] { DR };
            try
            {
                LoadRowData(ref DR, RD);
                if (cn.State == ConnectionState.Closed) cn.Open();
                UpdMyAdapter.Update(Rows);// update the table

                return updateMsg;
            }
            catch (Exception ex)
            {
                return "ERROR: " + ex.Message;
            }
            finally
            {
                if (cn.State != ConnectionState.Closed) cn.Close();
            }

        }
        /// <summary>
        /// Sets one column of the row whose single key column equals PKvalue, e.g. col Phone and
        /// PKvalue 12 give "update [T] set [Phone]='555' where [Id] = '12'". updateMsg is returned
        /// even when no row matched.
        /// </summary>
        public string UpdateRow(string tableName, string col, string val, string PKcolumn, string PKvalue)
        {
            OleDbDataAdapter UpdMyAdapter = new OleDbDataAdapter();
            UpdMyAdapter.UpdateCommand = new OleDbCommand(LoadOneRowData(tableName, col, val, PKcolumn, PKvalue), cn);

            try
            {
                if (cn.State == ConnectionState.Closed) cn.Open();
                UpdMyAdapter.UpdateCommand.ExecuteNonQuery();
                return updateMsg;
            }
            catch (Exception ex)
            {
                return "ERROR: " + ex.Message;
            }
            finally
            {
                if (cn.State != ConnectionState.Closed) cn.Close();
            }

        }
        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal; null stays null.
        /// </summary>
        private string EscapeValue(string value)
        {
            if (value == null) return null;
            return value.Replace("'", "''");
        }
        /// <summary>
        /// Produces "update [T] set [A]='x',[Img]=? where [Id]='5' " from a dictionary: byte arrays
        /// become "?" and null values are skipped. The last comma is dropped, and each key column
        /// adds "and". The final "and" is cut using the position of the last 'a', which is the one
        /// in that closing "and".
        /// </summary>
        public string LoadUpdateRowData(string tableName, HybridDictionary HT, string[] PKcolumn, string[] PKvalue)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("update [{0}] set ", tableName);
            foreach (DictionaryEntry HE in HT)
            {
                if (HE.Value is byte[])
                    sb.AppendFormat("[{0}]=?,", HE.Key.ToString());
                else if (HE.Value != null)
                    sb.AppendFormat("[{0}]='{1}',", HE.Key.ToString(), EscapeValue(HE.Value.ToString()));
            }
            sb.Remove(sb.Length - 1, 1);
            sb.Append(" where ");
            for (int n = 0; n < PKcolumn.Length; n++)
            {
                sb.AppendFormat("[{0}]='{1}' and", PKcolumn[n], EscapeValue(PKvalue[n]));
            }
            string mysb = sb.ToString();
            if (mysb.EndsWith("and"))
            {
                int indx = mysb.LastIndexOf("a");
                mysb = mysb.Remove(indx, 3);
            }
            return mysb;
        }
        public string LoadOneRowData(string tableName, string col, string val, string PKcolumn, string PKvalue)
        {
            string str;
            str = "update [" + tableName + "] set [" + col + "]='" + EscapeValue(val) + "' where [" + PKcolumn + "] = '" + EscapeValue(PKvalue) + "'";
            return str;
        }
        /// <summary>
        /// Returns true only when at least one row was deleted; no match or any error gives false,
        /// and errors are logged.
        /// </summary>
        public bool DeleteRow(String tableName, string column, string value)
        {
            string SQL;
            SQL = "delete from [" + tableName + "] where [" + column + "]=?";
            OleDbCommand myCommand = new OleDbCommand(SQL, cn);
            myCommand.Parameters.AddWithValue("?", value ?? "");

            try
            {
                if (cn.State == ConnectionState.Closed) cn.Open();
                int result = myCommand.ExecuteNonQuery();
                if (result > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                FileUtility.WriteToLogFile("ERROR: " + DateTime.Now + ex.Message);
                return false;
            }
            finally
            {
                if (cn.State != ConnectionState.Closed) cn.Close();
            }
        }

        /// <summary>
        /// Appends every row of TB to the database table by column position, not name. TB's columns
        /// must therefore be in the same order as the table's and no more numerous. Existing rows
        /// are loaded but stay Unchanged, so Update only inserts the copied rows.
        /// </summary>
        public string SaveNewTable(String tableName, DataTable TB)
        {
            DataRow NDR;
            if (ds.Tables[tableName] != null)
            {
                ds.Tables[tableName].Rows.Clear();
            }

            string SQL;
            SQL = "select * from [" + tableName + "]";
            OleDbCommand myCommand = new OleDbCommand(SQL, cn);
            OleDbDataAdapter myAdapter = new OleDbDataAdapter(myCommand);
            myAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            myAdapter.Fill(ds, tableName);

            foreach (DataRow DR in TB.Rows)
            {

                // NewRow takes the schema, defaults and key of the table just filled.
                NDR = ds.Tables[tableName].NewRow();
                for (int i = 0; i < TB.Columns.Count; i++)
                {
                    NDR[i] = DR[i];
                }
                try
                {
                    ds.Tables[tableName].Rows.Add(NDR);
                }
                catch (Exception ex)
                {
                    return "ERROR: " + ex.Message;
                }
            }

            OleDbCommandBuilder cb = new OleDbCommandBuilder(myAdapter);
            cb.QuotePrefix = "[";
            cb.QuoteSuffix = "]";
            cb.GetInsertCommand();
            try
            {
                if (cn.State == ConnectionState.Closed) cn.Open();
                myAdapter.Update(ds, tableName);
                return savedMsg;
            }
            catch (Exception ex)
            {
                return "ERROR: " + ex.Message;
            }
            finally
            {
                if (cn.State != ConnectionState.Closed) cn.Close();
            }
        }
        /// <summary>
        /// Upserts each row of TB. A row counts as existing when its first key column matches a row
        /// loaded before the loop; otherwise it is inserted. Every result is written to
        /// LogFileName, and the method stops with false at the first result that is not savedMsg or
        /// updateMsg.
        /// </summary>
        public bool UpdateTable(string tableName, DataTable TB, string[] PKcolumn,string LogFileName)
        {
            if (ds.Tables[tableName] != null) ds.Tables[tableName].Rows.Clear();
            // One dictionary is reused for all rows; every column is overwritten on each pass, so
            // no value carries over as long as TB's columns do not change.
            HybridDictionary RD = new HybridDictionary();
            DataTable TT = SelectTable(tableName);
            bool isNew = true;

            foreach (DataRow DRS in TB.Rows)
            {
                for (int i = 0; i < TB.Columns.Count; i++)
                {
                    RD[TB.Columns[i].ColumnName] = DRS[i];
                }
                // check for primary key. it should be unique
                if (TT != null)
                {
                    foreach (DataRow DR in TT.Rows)
                    {
                        if (DRS[PKcolumn[0]].ToString().Trim() == DR[PKcolumn[0]].ToString().Trim())
                        {
                            isNew = false;
                            break;
                        }
                    }
                }
                bool openAfterCreation = false;
                if (isNew == true)
                {
                    string SaveResult = SaveNewRow(tableName, RD);
                    FileUtility.WriteToFile(LogFileName, SaveResult,ref openAfterCreation);
                    if (SaveResult != savedMsg) return false;

                }
                else
                {
                    // Only the first key column's value is passed, so UpdateRow finds the row by
                    // that column alone.
                    string[] Value2PK = new string[] { DRS[PKcolumn[0]].ToString() };
                    string UpdateResult = UpdateRow(tableName, RD, PKcolumn, Value2PK);
                    FileUtility.WriteToFile(LogFileName, UpdateResult, ref openAfterCreation);

                    if (UpdateResult != updateMsg) return false;
                }
                // Resets the flag so the next row starts out treated as new.
                isNew = true;
            }
            return true;
        }
        /// <summary>
        /// DCName is a DataView sort expression such as "Name DESC"; the sorted copy is named
        /// TBName.
        /// </summary>
        public DataTable SortDataTable(DataTable DT, string DCName, string TBName = "trans")
        {
            DataView dv = new DataView(DT);
            dv.Sort = DCName;
            DataTable dtSorted = dv.ToTable(TBName);
            return dtSorted;
        }
        /// <summary>
        /// Counts from rows+1 when useRowCount is set, otherwise from 1, and increases n until no
        /// row's col value equals the candidate. For example, prefix "M", MinLength 3 and 4 rows
        /// give "M005", or "M006" if M005 exists. Results over 20 characters keep only their last
        /// 20. "XXXXXXX" is returned when the table cannot be read.
        /// </summary>
        public string GenerateID(string tableName, string col, string prefix, bool useRowCount, short MinLength)
        {
            DataTable TB = SelectTable(tableName);
            int n = 0;
            string IDStr;
            if (TB != null)
            {
                if (useRowCount)
                {
                    n = TB.Rows.Count + 1;//add 1 to the result
                }
                else { n = 1; }

                while (true)//To check duplicate so that new ID could be unique.
                {
                    // The zero string is used as a numeric format, so n=5 with "000" gives "005";
                    // larger numbers simply grow past the minimum width.
                    IDStr = prefix.Trim() + n.ToString(getIDLength(MinLength));
                    bool duplicate = false;
                    foreach (DataRow DR in TB.Rows)
                    {
                        if (DR[col].ToString().Trim() == IDStr.Trim()) { n += 1; duplicate = true; break; }//If there is any duplicate, keep adding to n to make it unique

                    }
                    if (!duplicate) break;
                }
                if (IDStr.Length > 20)
                {
                    IDStr = IDStr.Substring(IDStr.Length - 20);

                }
                return IDStr;
            }
            else return "XXXXXXX";
        }
        /// <summary>
        /// Returns L zeros; zero or negative L gives an empty format, which prints n with no
        /// padding.
        /// </summary>
        private string getIDLength(short L)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < L; i++) sb.Append("0");
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Brackets each name and drops the trailing comma, e.g. Name and Age give "[Name],[Age]".
        /// An empty list has no comma, so Remove(-1) throws; that is logged as a warning and an
        /// empty string is returned.
        /// </summary>
        private string FormatColumn(List<string> items)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string str in items)
            {
                sb.AppendFormat("[{0}],", str);
            }
            string fstr = sb.ToString();
            // to remove the last comma
            try { fstr = fstr.Remove(fstr.LastIndexOf(',')); }
            catch (Exception ex) { FileUtility.WriteToLogFile("Warning: " + DateTime.Now.ToString() + ex.Message); }
            return fstr;
        }
        /// <summary>
        /// Builds a select of the given columns with no filter.
        /// </summary>
        public string CreateQueryString(string tbName, List<string> Columns)
        {
            string str = "select " + FormatColumn(Columns) + " from [" + tbName + "]";
            return str;

        }
        
        //Query with and without membership IDs
        public string CreateQueryString(
        string tbName, List<string> Columns, string wColumn, string wValue, string opr, bool isMemberShip)
        {
            // opr is placed in the SQL as written. "like" wraps the value in % wildcards for a
            // contains match; any other operator such as "=" compares against the quoted, escaped
            // value.
            string str;
            if (opr == "like")
                str = "select " + FormatColumn(Columns) + " from [" + tbName + "] where [" + wColumn + "] " + opr + " '%" + EscapeValue(wValue) + "%'";
            else
                str = "select " + FormatColumn(Columns) + " from [" + tbName + "] where [" + wColumn + "] " + opr + "'" + EscapeValue(wValue) + "'";
            return str;
        }
        /// <summary>
        /// Same text as the overload above, minus the flag.
        /// </summary>
        public string CreateQueryString(
        string tbName, List<string> Columns, string whereColumn, string value, string opr)
        {
            string str;
            if (opr == "like")
                str = "select " + FormatColumn(Columns) + " from [" + tbName + "] where [" + whereColumn + "] " + opr + " '%" + EscapeValue(value) + "%'";
            else
                str = "select " + FormatColumn(Columns) + " from [" + tbName + "] where [" + whereColumn + "] " + opr + "'" + EscapeValue(value) + "'";
            return str;
        }
        //data with more arguments
        public string CreateQueryString(string tbName, List<string> Columns
        , string whereColumn, string value, string memColumn, string memIDvalue, string opr)
        {
            // Adds a second, always-equal condition on memColumn to the filter built the same way
            // as above.
            string str;
            if (opr == "like")
                str = "select " + FormatColumn(Columns) + " from [" + tbName + "] where [" + whereColumn + "] " + opr + " '%" + EscapeValue(value) + "%' and [" + memColumn + "]='" + EscapeValue(memIDvalue) + "'";
            else
                str = "select " + FormatColumn(Columns) + " from [" + tbName + "] where [" + whereColumn + "] " + opr + "'" + EscapeValue(value) + "' and [" + memColumn + "]='" + EscapeValue(memIDvalue) + "'";
            return str;

        }
        #region Migrating Images to Database
        /// <summary>
        /// IsNew chooses between inserting a row holding the key and the image bytes, and updating
        /// the image column of the row with that key. A file that cannot be read stops here with an
        /// error. Failed results are logged and returned unchanged.
        /// </summary>
        public string SaveImage(string tbName, string ImgColumname, string ImgPath, string PKColumn, string PKvalue, bool IsNew = true)
        {
            HybridDictionary HashTable = new HybridDictionary();
            HashTable[PKColumn] = PKvalue;//this might differ for Other tables
            HashTable[ImgColumname] = ConvertImageToStream(ImgPath);
            if (HashTable[ImgColumname] == null) return "ERROR: Cannot read the image " + ImgPath;
            string Result;
            if (IsNew == true)
            {
                Result = SaveNewRow(tbName, HashTable);
                if (Result == savedMsg)
                {
                    return savedMsg;
                }
                else FileUtility.WriteToLogFile(Result);

            }
            else
            {
                string[] Pkcols = new string[] { PKColumn };
                string[] PkVals = new string[] { PKvalue };

                Result = UpdateRow(tbName, HashTable, Pkcols, PkVals);
                if (Result == updateMsg)
                {
                    return updateMsg;
                }
                else FileUtility.WriteToLogFile(Result);
            }
            return Result;
        }
        /// <summary>
        /// Reads the whole file into a byte array sized to its length; any failure is logged and
        /// gives null.
        /// </summary>
        private byte[] ConvertImageToStream(string path)
        {
            try
            {
                FileStream fs = new FileStream(path, FileMode.Open);
                byte[] imgbyte = new byte[fs.Length];
                fs.Read(imgbyte, 0, Convert.ToInt32(fs.Length));
                fs.Close();
                return imgbyte;
            }
            catch (Exception ex)
            {
                FileUtility.WriteToLogFile(ex.Message);
            }
            return null;
        }
        #endregion
        #region extra
        /// <summary>
        /// Loads the full table and checks for a row whose trimmed cell equals the trimmed value;
        /// an unreadable table counts as no match. A null value throws on Trim.
        /// </summary>
        public bool DataExist(string tbName, string column, string value)
        {
            DataTable DT = SelectTable(tbName);
            if (DT == null) { return false; }
            foreach (DataRow DR in DT.Rows)
            {
                if (DR[column].ToString().Trim() == value.Trim())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Adds a key/value pair to the appOwner table; null arguments are stored as empty strings,
        /// and any error returns false without logging.
        /// </summary>
        public bool Insert(string Datakey, string value)
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "INSERT into [appOwner] ([Datakey], [Value]) VALUES (?, ?)";
            cmd.Parameters.AddWithValue("?", Datakey ?? "");
            cmd.Parameters.AddWithValue("?", value ?? "");
            cmd.Connection = cn;

            try
            {

                if (cn.State != ConnectionState.Open) cn.Open();
                cmd.ExecuteNonQuery();
                return true;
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
        /// Parameters are added value first, then key, matching the order of the "?" in SET and
        /// WHERE. It returns true even when no row had that key.
        /// </summary>
        public bool Update(string Datakey, string value)
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "UPDATE [appOwner] SET [Value]= ? where [Datakey] =?";
            cmd.Parameters.AddWithValue("?", value ?? "");
            cmd.Parameters.AddWithValue("?", Datakey ?? "");
            cmd.Connection = cn;
            try
            {
                if (cn.State != ConnectionState.Open) cn.Open();
                cmd.ExecuteNonQuery();
                return true;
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
        /// Looks up the stored value for a key in appOwner, or null if the key is absent.
        /// </summary>
        public string Retrieve(string Datakey)
        {
            string str = RetrieveValue("appOwner", "Datakey", "Value", Datakey);

            return str;
        }
        /// <summary>
        /// Runs any statement text, typically DDL; any failure gives false with nothing logged.
        /// </summary>
        public bool CreateTable(string createString)
        {
            OleDbCommand cmd = new OleDbCommand(createString, cn);
            try
            {
                if (cn.State != ConnectionState.Open) cn.Open();
                cmd.ExecuteNonQuery();
                return true;
            }
            catch { return false; }
            finally
            {
                if (cn.State != ConnectionState.Closed) cn.Close();
            }
        }
        #endregion
        /// <summary>
        /// Success texts that callers such as UpdateTable and SaveImage compare against the
        /// returned string to detect success; the returned string is this same field, so changing
        /// the text keeps that comparison consistent.
        /// </summary>
        public string savedMsg = "Data Saved Successfully";
        public string updateMsg = "Data Updated Successfully";
    }
}
