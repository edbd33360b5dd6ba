// Stand-in for the Jet/Access database reached through System.Data.OleDb (provider
// Microsoft.Jet.OLEDB.4.0), which these machines do not have. The database is the SQLite file named by
// Data Source, the path used exactly as given; Provider and "Jet OLEDB:Database Password" are read and
// ignored, as SQLite keeps no password. The work is done by the shared core in SqliteCore.cs.
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;
using Stubs;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : SqliteStandInConnection
    {
        public OleDbConnection() : base("") { }

        public OleDbConnection(string connectionString) : base(connectionString) { }

        protected internal override string DatabaseFile(DbConnectionStringBuilder settings)
        {
            return (string)settings["Data Source"];
        }

        /// <summary>Jet's words for a duplicate key, which AccessDatabaseCreator looks for.</summary>
        protected internal override string DuplicateKeyMessage
        {
            get
            {
                return "The changes you requested to the table were not successful because they would create " +
                       "duplicate values in the index, primary key, or relationship.";
            }
        }

        protected override DbCommand CreateDbCommand()
        {
            return new OleDbCommand(null, this);
        }
    }

    public sealed class OleDbCommand : SqliteStandInCommand
    {
        public OleDbCommand() { }

        public OleDbCommand(string cmdText, OleDbConnection connection) : base(cmdText, connection) { }

        public new OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            return (OleDbDataReader)base.ExecuteReader(behavior);
        }

        protected override SqliteStandInDataReader Wrap(SqliteDataReader reader)
        {
            return new OleDbDataReader(reader);
        }
    }

    public sealed class OleDbDataReader : SqliteStandInDataReader
    {
        internal OleDbDataReader(SqliteDataReader reader) : base(reader) { }
    }

    public sealed class OleDbDataAdapter : SqliteStandInDataAdapter
    {
        public OleDbDataAdapter() { }

        public OleDbDataAdapter(OleDbCommand selectCommand) : base(selectCommand) { }

        public new OleDbCommand UpdateCommand
        {
            get { return (OleDbCommand)base.UpdateCommand; }
            set { base.UpdateCommand = value; }
        }
    }

    public sealed class OleDbCommandBuilder : SqliteStandInCommandBuilder
    {
        public OleDbCommandBuilder(OleDbDataAdapter adapter) : base(adapter) { }
    }

    /// <summary>The provider factory that DbProviderFactories hands out as "System.Data.OleDb".</summary>
    public sealed class OleDbFactory : DbProviderFactory
    {
        public static readonly OleDbFactory Instance = new OleDbFactory();

        public override DbConnection CreateConnection()
        {
            return new OleDbConnection();
        }
    }
}
