// Stand-in for Wintegra.Data.Db2Client.Db2Connection (the DB2 client is not served and no DB2
// server runs here). It hands the work to PostgreSQL through Npgsql: the connection string is
// an Npgsql one, "?" markers are bound by position, and only the DB2 syntax PostgreSQL cannot
// take is rewritten (Db2Syntax). DB2 built-in functions that PostgreSQL lacks: db2compat.sql.
using System.Data;
using Npgsql;

namespace Wintegra.Data.Db2Client
{
    public sealed class Db2Connection : IDbConnection
    {
        private readonly NpgsqlConnection _connection;

        public Db2Connection(string connectionString)
        {
            _connection = new NpgsqlConnection(connectionString);
        }

        public string ConnectionString
        {
            get { return _connection.ConnectionString; }
            set { _connection.ConnectionString = value; }
        }

        public int ConnectionTimeout => _connection.ConnectionTimeout;

        public string Database => _connection.Database;

        public ConnectionState State => _connection.State;

        public IDbTransaction BeginTransaction() => _connection.BeginTransaction();

        public IDbTransaction BeginTransaction(IsolationLevel il) => _connection.BeginTransaction(il);

        public void ChangeDatabase(string databaseName) => _connection.ChangeDatabase(databaseName);

        public void Close() => _connection.Close();

        public IDbCommand CreateCommand() => new Db2Command(_connection.CreateCommand());

        public void Open() => _connection.Open();

        public void Dispose() => _connection.Dispose();
    }
}
