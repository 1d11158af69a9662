// Part of the Wintegra DB2 client stand-in: a command that rewrites its DB2 text for
// PostgreSQL and binds "?" markers by position at execute time (Dapper adds the parameters
// after it sets the text).
using System.Data;
using Npgsql;
using NpgsqlTypes;

namespace Wintegra.Data.Db2Client
{
    internal sealed class Db2Command : IDbCommand
    {
        private readonly NpgsqlCommand _command;

        public Db2Command(NpgsqlCommand command)
        {
            _command = command;
        }

        public string CommandText { get; set; }

        public int CommandTimeout
        {
            get { return _command.CommandTimeout; }
            set { _command.CommandTimeout = value; }
        }

        public CommandType CommandType
        {
            get { return _command.CommandType; }
            set { _command.CommandType = value; }
        }

        public IDbConnection Connection
        {
            get { return _command.Connection; }
            set { _command.Connection = (NpgsqlConnection)value; }
        }

        public IDataParameterCollection Parameters => _command.Parameters;

        public IDbTransaction Transaction
        {
            get { return _command.Transaction; }
            set { _command.Transaction = (NpgsqlTransaction)value; }
        }

        public UpdateRowSource UpdatedRowSource
        {
            get { return _command.UpdatedRowSource; }
            set { _command.UpdatedRowSource = value; }
        }

        public void Cancel() => _command.Cancel();

        public IDbDataParameter CreateParameter() => _command.CreateParameter();

        public void Prepare() => _command.Prepare();

        public int ExecuteNonQuery()
        {
            Bind();
            return _command.ExecuteNonQuery();
        }

        public IDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);

        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            Bind();
            return _command.ExecuteReader(behavior);
        }

        public object ExecuteScalar()
        {
            Bind();
            return _command.ExecuteScalar();
        }

        public void Dispose() => _command.Dispose();

        private void Bind()
        {
            int markers;
            _command.CommandText = Db2Syntax.ToPostgres(CommandText, out markers);
            foreach (NpgsqlParameter parameter in _command.Parameters)
            {
                // DB2 compares numbers with strings implicitly: a string goes untyped so that
                // PostgreSQL infers its type from the context.
                if (parameter.Value is string)
                    parameter.NpgsqlDbType = NpgsqlDbType.Unknown;
                // "?" markers are positional: the i-th marker takes the i-th parameter.
                if (markers > 0)
                    parameter.ParameterName = string.Empty;
            }
        }
    }
}
