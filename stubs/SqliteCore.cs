// Stand-in core shared by the Jet/Access (System.Data.OleDb) and SQL Server (System.Data.SqlClient)
// stand-ins: ADO.NET classes on System.Data.Common's Db* bases that hand the work to SQLite through
// Microsoft.Data.Sqlite. The SQL runs as the caller wrote it; '?' placeholders are bound in the order
// their values were added, and values come back typed by the column's declared type, as the real
// databases give them. SQLite keeps no password, so a password in the connection string is ignored.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Microsoft.Data.Sqlite;

namespace Stubs
{
    /// <summary>A connection to the SQLite file that the subclass names from its connection string.</summary>
    public abstract class SqliteStandInConnection : DbConnection
    {
        private SqliteConnection inner = new SqliteConnection();
        private string connectionString = "";

        protected SqliteStandInConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>The database file that the connection string names.</summary>
        protected internal abstract string DatabaseFile(DbConnectionStringBuilder settings);

        /// <summary>The text of the error that a duplicate key gives, or null for SQLite's own.</summary>
        protected internal virtual string DuplicateKeyMessage { get { return null; } }

        internal SqliteConnection Inner { get { return inner; } }

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value ?? "";
                if (connectionString == "") return;
                var settings = new DbConnectionStringBuilder { ConnectionString = connectionString };
                // Pooling is turned off here, unlike the real providers, which pool connections by
                // default, so closing releases the SQLite file at once.
                inner.ConnectionString = new SqliteConnectionStringBuilder
                {
                    DataSource = DatabaseFile(settings),
                    Pooling = false
                }.ToString();
            }
        }

        /// <summary>
        /// Database gives SQLite's schema name (main) and DataSource the file path, where
        /// SqlConnection gives the Initial Catalog and the server.
        /// </summary>
        public override string Database { get { return inner.Database; } }
        public override string DataSource { get { return inner.DataSource; } }
        public override string ServerVersion { get { return inner.ServerVersion; } }
        public override ConnectionState State { get { return inner.State; } }
        public override void Open() { inner.Open(); }
        public override void Close() { inner.Close(); }
        /// <summary>
        /// Changing database is not supported in this stub, unlike SqlConnection, which switches to
        /// the named database.
        /// </summary>
        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }

        /// <summary>
        /// Transactions are not supported in this stub, while the real connections begin one.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// "Tables" lists the user tables, TABLE_NAME in column 2; "Columns" lists their columns.
        /// </summary>
        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            // Only Tables and Columns are served and restrictionValues is ignored, so nothing is
            // filtered, whereas the real providers filter by the restrictions and offer further
            // collections.
            string sql;
            if (string.Equals(collectionName, "Tables", StringComparison.OrdinalIgnoreCase))
                sql = "select null as TABLE_CATALOG, null as TABLE_SCHEMA, name as TABLE_NAME, 'TABLE' as TABLE_TYPE " +
                      "from sqlite_master where type = 'table' and name not like 'sqlite%' order by name";
            else if (string.Equals(collectionName, "Columns", StringComparison.OrdinalIgnoreCase))
                sql = "select null as TABLE_CATALOG, null as TABLE_SCHEMA, m.name as TABLE_NAME, c.name as COLUMN_NAME, " +
                      "c.cid + 1 as ORDINAL_POSITION, c.type as DATA_TYPE from sqlite_master m " +
                      "join pragma_table_info(m.name) c where m.type = 'table' and m.name not like 'sqlite%' order by m.name, c.cid";
            else
                throw new ArgumentException("Schema collection not supported: " + collectionName);
            var table = new DataTable(collectionName);
            using (var cmd = new SqliteCommand(sql, inner))
            using (var reader = cmd.ExecuteReader())
                table.Load(reader);
            return table;
        }

        public override DataTable GetSchema(string collectionName)
        {
            return GetSchema(collectionName, null);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqliteStandInCommand { Connection = this };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>A command that runs its SQL on the connection's SQLite database.</summary>
    public class SqliteStandInCommand : DbCommand
    {
        private readonly SqliteStandInParameterCollection parameters = new SqliteStandInParameterCollection();

        public SqliteStandInCommand() { }

        public SqliteStandInCommand(string commandText, SqliteStandInConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public override string CommandText { get; set; }
        /// <summary>
        /// CommandTimeout is kept but never applied, and it defaults to 0 rather than the 30
        /// seconds of the real commands.
        /// </summary>
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }

        /// <summary>The parameters, with the AddWithValue that the callers use.</summary>
        public new SqliteStandInParameterCollection Parameters { get { return parameters; } }

        /// <summary>
        /// Cancel and Prepare do nothing here, where the real commands cancel a running command and
        /// prepare it on the server.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }

        protected override DbParameter CreateDbParameter()
        {
            return new SqliteParameter();
        }

        public override int ExecuteNonQuery()
        {
            using (var cmd = Build())
                return Run(() => cmd.ExecuteNonQuery());
        }

        public override object ExecuteScalar()
        {
            using (var cmd = Build())
                return Run(() => cmd.ExecuteScalar());
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var cmd = Build();
            return Wrap(Run(() => cmd.ExecuteReader(behavior)));
        }

        /// <summary>Makes the reader that the caller gets; a stand-in may give its own type.</summary>
        protected virtual SqliteStandInDataReader Wrap(SqliteDataReader reader)
        {
            return new SqliteStandInDataReader(reader);
        }

        /// <summary>
        /// A SQLite command with the same text, each '?' outside quotes and brackets turned into a
        /// named parameter bound to the value added in that place; named parameters keep their names.
        /// </summary>
        private SqliteCommand Build()
        {
            var connection = (SqliteStandInConnection)Connection;
            if (connection == null) throw new InvalidOperationException("The command has no connection.");
            var sql = new StringBuilder();
            int positional = 0;
            char quote = '\0';
            foreach (char c in CommandText ?? "")
            {
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                }
                else if (c == '\'' || c == '"') quote = c;
                else if (c == '[') quote = ']';
                else if (c == '?')
                {
                    sql.Append("@q" + positional++);
                    continue;
                }
                sql.Append(c);
            }
            var cmd = new SqliteCommand(sql.ToString(), connection.Inner);
            for (int i = 0; i < parameters.Count; i++)
            {
                var p = parameters[i];
                string name = positional > 0 ? "@q" + i : p.ParameterName;
                cmd.Parameters.Add(new SqliteParameter(name, p.Value ?? DBNull.Value));
            }
            return cmd;
        }

        /// <summary>
        /// Only a primary-key or unique violation on a connection that names a DuplicateKeyMessage
        /// is reworded; any other failure, and every failure on the SqlClient stub, surfaces as a
        /// SqliteException rather than an OleDbException or SqlException.
        /// </summary>
        private T Run<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (SqliteException ex) when (ex.SqliteErrorCode == 19
                && (ex.SqliteExtendedErrorCode == 1555 || ex.SqliteExtendedErrorCode == 2067)
                && ((SqliteStandInConnection)Connection).DuplicateKeyMessage != null)
            {
                throw new SqliteStandInException(((SqliteStandInConnection)Connection).DuplicateKeyMessage, ex);
            }
        }
    }

    /// <summary>The error a stand-in gives in the words of the database it stands in for.</summary>
    public class SqliteStandInException : DbException
    {
        public SqliteStandInException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>A command's parameters, in the order they were added.</summary>
    public class SqliteStandInParameterCollection : DbParameterCollection
    {
        private readonly List<DbParameter> items = new List<DbParameter>();

        public DbParameter AddWithValue(string parameterName, object value)
        {
            // A null value binds SQL NULL here, whereas SqlClient treats a parameter whose Value
            // is null as not supplied.
            var p = new SqliteParameter(parameterName, value ?? DBNull.Value);
            items.Add(p);
            return p;
        }

        public override int Count { get { return items.Count; } }
        public override object SyncRoot { get { return ((ICollection)items).SyncRoot; } }
        public override int Add(object value) { items.Add((DbParameter)value); return items.Count - 1; }
        public override void AddRange(Array values) { foreach (object v in values) Add(v); }
        public override void Clear() { items.Clear(); }
        public override bool Contains(object value) { return items.Contains((DbParameter)value); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public override int IndexOf(object value) { return items.IndexOf((DbParameter)value); }
        public override int IndexOf(string parameterName) { return items.FindIndex(p => p.ParameterName == parameterName); }
        public override void Insert(int index, object value) { items.Insert(index, (DbParameter)value); }
        public override void Remove(object value) { items.Remove((DbParameter)value); }
        public override void RemoveAt(int index) { items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }
        protected override DbParameter GetParameter(int index) { return items[index]; }
        protected override DbParameter GetParameter(string parameterName) { return items[IndexOf(parameterName)]; }
        protected override void SetParameter(int index, DbParameter value) { items[index] = value; }
        protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = value; }
    }

    /// <summary>
    /// Reads SQLite rows and gives each value the type that the column's declared type has in the
    /// real database: text → string, integer → int, datetime → DateTime, currency or money →
    /// decimal, image → byte[], NULL → DBNull.
    /// </summary>
    public class SqliteStandInDataReader : DbDataReader
    {
        private readonly SqliteDataReader inner;

        public SqliteStandInDataReader(SqliteDataReader inner)
        {
            this.inner = inner;
        }

        /// <summary>The .NET type of a declared SQL type, its size left off; null when it has none.</summary>
        public static Type TypeOf(string declaredType)
        {
            string name = (declaredType ?? "").Split('(')[0].Trim().ToLowerInvariant();
            switch (name)
            {
                case "text": case "char": case "varchar": case "nchar": case "nvarchar": case "ntext": case "memo":
                    return typeof(string);
                case "integer": case "int": case "long":
                    return typeof(int);
                case "datetime": case "date":
                    return typeof(DateTime);
                case "currency": case "money": case "decimal": case "numeric":
                    return typeof(decimal);
                case "image": case "varbinary": case "binary":
                    return typeof(byte[]);
                // Declared types outside this list, such as bit or yesno, fall back to what SQLite
                // gives, a long for an integer value, where Jet and SQL Server give bool.
                default:
                    return null;
            }
        }

        public override Type GetFieldType(int ordinal)
        {
            return TypeOf(inner.GetDataTypeName(ordinal)) ?? inner.GetFieldType(ordinal);
        }

        public override object GetValue(int ordinal)
        {
            if (inner.IsDBNull(ordinal)) return DBNull.Value;
            Type type = TypeOf(inner.GetDataTypeName(ordinal));
            if (type == typeof(string)) return inner.GetString(ordinal);
            if (type == typeof(int)) return inner.GetInt32(ordinal);
            if (type == typeof(DateTime)) return inner.GetDateTime(ordinal);
            if (type == typeof(decimal)) return inner.GetDecimal(ordinal);
            if (type == typeof(byte[])) return inner.GetFieldValue<byte[]>(ordinal);
            return inner.GetValue(ordinal);
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        /// <summary>SQLite's schema table, with DataType set as GetFieldType gives it.</summary>
        public override DataTable GetSchemaTable()
        {
            DataTable schema = inner.GetSchemaTable();
            DataColumn dataType = schema.Columns[SchemaTableColumn.DataType];
            dataType.ReadOnly = false;
            for (int i = 0; i < schema.Rows.Count; i++)
                schema.Rows[i][dataType] = GetFieldType(i);
            return schema;
        }

        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override int Depth { get { return inner.Depth; } }
        public override int FieldCount { get { return inner.FieldCount; } }
        public override bool HasRows { get { return inner.HasRows; } }
        public override bool IsClosed { get { return inner.IsClosed; } }
        public override int RecordsAffected { get { return inner.RecordsAffected; } }
        public override bool Read() { return inner.Read(); }
        public override bool NextResult() { return inner.NextResult(); }
        public override void Close() { inner.Close(); }
        public override string GetName(int ordinal) { return inner.GetName(ordinal); }
        public override int GetOrdinal(string name) { return inner.GetOrdinal(name); }
        public override string GetDataTypeName(int ordinal) { return inner.GetDataTypeName(ordinal); }
        public override bool IsDBNull(int ordinal) { return inner.IsDBNull(ordinal); }
        public override bool GetBoolean(int ordinal) { return inner.GetBoolean(ordinal); }
        public override byte GetByte(int ordinal) { return inner.GetByte(ordinal); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override char GetChar(int ordinal) { return inner.GetChar(ordinal); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override DateTime GetDateTime(int ordinal) { return inner.GetDateTime(ordinal); }
        public override decimal GetDecimal(int ordinal) { return inner.GetDecimal(ordinal); }
        public override double GetDouble(int ordinal) { return inner.GetDouble(ordinal); }
        public override float GetFloat(int ordinal) { return inner.GetFloat(ordinal); }
        public override Guid GetGuid(int ordinal) { return inner.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return inner.GetInt16(ordinal); }
        public override int GetInt32(int ordinal) { return inner.GetInt32(ordinal); }
        public override long GetInt64(int ordinal) { return inner.GetInt64(ordinal); }
        public override string GetString(int ordinal) { return inner.GetString(ordinal); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>A data adapter whose RowUpdating event lets a command builder supply its commands.</summary>
    public class SqliteStandInDataAdapter : DbDataAdapter
    {
        public SqliteStandInDataAdapter() { }

        public SqliteStandInDataAdapter(DbCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        /// <summary>
        /// Only RowUpdating is offered, with plain RowUpdatingEventArgs; the real adapters also
        /// raise RowUpdated and pass their own event argument types.
        /// </summary>
        public event EventHandler<RowUpdatingEventArgs> RowUpdating;

        protected override void OnRowUpdating(RowUpdatingEventArgs value)
        {
            if (RowUpdating != null) RowUpdating(this, value);
        }
    }

    /// <summary>Builds a data adapter's INSERT, UPDATE and DELETE from its SELECT, with named parameters.</summary>
    public class SqliteStandInCommandBuilder : DbCommandBuilder
    {
        public SqliteStandInCommandBuilder(SqliteStandInDataAdapter adapter)
        {
            DataAdapter = adapter;
        }

        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause) { }
        protected override string GetParameterName(int parameterOrdinal) { return "@p" + parameterOrdinal; }
        protected override string GetParameterName(string parameterName) { return "@" + parameterName; }
        protected override string GetParameterPlaceholder(int parameterOrdinal) { return "@p" + parameterOrdinal; }

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            var standIn = (SqliteStandInDataAdapter)adapter;
            if (adapter == DataAdapter) standIn.RowUpdating -= Updating;
            else standIn.RowUpdating += Updating;
        }

        private void Updating(object sender, RowUpdatingEventArgs e)
        {
            RowUpdatingHandler(e);
        }
    }
}
