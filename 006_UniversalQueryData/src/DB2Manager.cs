using System;
using System.Data;
using NLog;
using Wintegra.Data.Db2Client;

namespace UniversalQuery.Data
{
    /// <summary>
    /// Manages the connection to IBM DB2.
    /// </summary>
    internal class DB2Manager
    {
        /// <summary>
        /// Prefixed to log messages to tag their source.
        /// </summary>
        private const string CurrentClassName = "[DB2Manager] ";
        private readonly Logger _log;
        private readonly string _connectionString;

        /// <summary>
        /// Initializes a new instance of the <see cref="DB2Manager"/> class.
        /// </summary>
        public DB2Manager(Logger log, string connection)
        {
            _log = log;
            _connectionString = connection;
        }

        /// <summary>
        /// Connects to the database.
        /// </summary>
        public IDbConnection GetConnection()
        {
            IDbConnection connection = null;
            try
            {
                connection = new Db2Connection(_connectionString);
                connection.Open();
            }
            catch (Exception ex)
            {
                connection?.Dispose();
                _log.Fatal(ex, CurrentClassName + "Failed to open connection");
                // Rethrow keeps the original stack trace, so callers still get the provider error
                // after logging.
                throw;
            }

            // Caller owns the open connection and must dispose it.
            return connection;
        }
    }
}
