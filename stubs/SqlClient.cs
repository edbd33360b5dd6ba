// Stand-in for SQL Server reached through System.Data.SqlClient, which these machines do not have.
// The database is a SQLite file in the working directory named after the connection string's
// Initial Catalog; the server in Data Source is never contacted, and the login is ignored. The work is
// done by the shared core in SqliteCore.cs.
using System.Data.Common;
using Stubs;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : SqliteStandInConnection
    {
        public SqlConnection(string connectionString) : base(connectionString) { }

        protected internal override string DatabaseFile(DbConnectionStringBuilder settings)
        {
            return settings["Initial Catalog"] + ".db";
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlCommand(null, this);
        }
    }

    public sealed class SqlCommand : SqliteStandInCommand
    {
        public SqlCommand() { }

        public SqlCommand(string cmdText, SqlConnection connection) : base(cmdText, connection) { }
    }

    public sealed class SqlDataAdapter : SqliteStandInDataAdapter
    {
        public SqlDataAdapter() { }

        public SqlDataAdapter(SqlCommand selectCommand) : base(selectCommand) { }

        public new SqlCommand UpdateCommand
        {
            get { return (SqlCommand)base.UpdateCommand; }
            set { base.UpdateCommand = value; }
        }
    }

    public sealed class SqlCommandBuilder : SqliteStandInCommandBuilder
    {
        public SqlCommandBuilder(SqlDataAdapter adapter) : base(adapter) { }
    }
}
