/*
 * Gives the database tests a shared base. DbFact skips a test when UNIVERSALQUERY_DB is empty, and
 * the db collection keeps these tests from running in parallel. Each Storage instance opens a
 * DB2StorageData and replays seed.sql before the test body runs, User, Admin and Count serve as
 * helpers, and Dispose releases the storage.
 */
using System;
using System.IO;
using Dapper;
using NLog;
using UniversalQuery.Data;
using UniversalQuery.Data.Entities;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// A test that needs the database named by UNIVERSALQUERY_DB (set by .ci/run).
    /// </summary>
    public sealed class DbFactAttribute : FactAttribute
    {
        public DbFactAttribute()
        {
            if (string.IsNullOrEmpty(Storage.ConnectionString))
                Skip = "UNIVERSALQUERY_DB is not set";
        }
    }

    /// <summary>
    /// The tests share one database and replay the seed in their constructors, so running them in
    /// parallel would mix their rows.
    /// </summary>
    [CollectionDefinition("db", DisableParallelization = true)]
    public class DbCollection
    {
    }

    /// <summary>
    /// Each test starts from the seed rows.
    /// </summary>
    [Collection("db")]
    public abstract class Storage : IDisposable
    {
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("UNIVERSALQUERY_DB");

        protected readonly IStorageData Db;

        protected Storage()
        {
            // Without a connection string Db stays null; DbFact has already marked such tests
            // skipped, so their bodies never reach it.
            if (string.IsNullOrEmpty(ConnectionString))
                return;
            Db = new DB2StorageData(LogManager.GetCurrentClassLogger(), ConnectionString);
            // seed.sql is read from the test output folder and sent as a single command text.
            Db.Conn.Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.sql")));
        }

        protected static SysUserData User(string login, int division, bool admin = false)
        {
            return new SysUserData
            {
                Login = login, Division = division, IsAdmin = admin, FirstName = "Иван", LastName = login, MiddleName = "",
                Phone = "1", EMail = "a@b.ru", Position = "Специалист"
            };
        }

        protected SysUserData Admin()
        {
            var admin = User("admin", 100000000, true);
            // The admin adds itself as both the acting user and the new row, and takes the
            // returned key as its ID so later calls can act as it.
            admin.ID = Db.Add(admin, admin);
            return admin;
        }

        protected long Count(string table)
        {
            return Db.Conn.ExecuteScalar<long>("SELECT count(*) FROM " + table);
        }

        public void Dispose()
        {
            // Db is null when no connection string was set.
            Db?.Dispose();
        }
    }
}
