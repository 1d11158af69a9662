/*
 * Keeps a one-row app.csv in the registry's data directory, holding the linker timestamp and the
 * version block. The parsed row is cached in a static field that every instance shares. Reads go
 * through GetAppInfo, which loads the file lazily under a lock. Recreate deletes and rewrites the
 * file under the same lock and then clears the cache, so the next read parses the new file. GetApp
 * can start a rewrite when no row can be read.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using CsvHelper;
using JetBrains.Annotations;
using NLog;
using UniversalQuery.Framework;
using UniversalQuery.LocalData.Entities.Application;

namespace UniversalQuery.LocalData {
  public interface ILocalLinkerDataSource : IPartLocalDataSource {
    bool TryRetrieveLinkerTimestamp(out DateTime dt);

    string GetVersionBlock();

    AppInformation GetApp(bool recreate = true);

    bool Recreate(DateTime dt);
  }


  internal class LocalLinkerDataSource : ILocalLinkerDataSource {
    #region [.ctor]
    private const string CurrentClassName = "[LocalLinkerDataSource] ";

    private const string AppFile = "app.csv";
    /// <summary>
    /// Initialize requires every file listed here, and Truncate deletes each of them, so adding a
    /// name makes that file mandatory.
    /// </summary>
    private static readonly string[] FilesIntoStorage = {
      AppFile
    };

    /// <summary>
    /// The cache is static, so this one lock orders loading and rewriting across all instances.
    /// </summary>
    private static readonly object m_lock = new object();
    private static AppInformation m_appInformation;

    private readonly LocalDataSourceRegistry _owner;
    private readonly Logger _log;
    private bool _disposed;

    private static AppInformation GetAppInfo()
    {
      // Fast path without the lock. The second check inside the lock stops two threads from both
      // parsing the file.
      if (m_appInformation != null)
        return m_appInformation;

      lock (m_lock) {
        if (m_appInformation != null)
          return m_appInformation;

        // Читаем из файла 'app.csv' информацию, предварительно проверив наличие файла 'app.csv'
        var logger = LogManager.GetCurrentClassLogger();
        var folder = LocalDataSourceRegistry.DataSourceDirectory;
        var dataSource = CsvDataSourceBuilder.Instance;

        // Throws ApplicationException when app.csv is absent, so a missing file reaches callers as
        // an exception, not as null.
        Initialize(folder);

        using (var sr = new StreamReader(Path.Combine(folder, AppFile))) {
          var reader = dataSource.CreateReader(sr);
          var records = reader.GetRecords<AppInformation>();
          try {
            // Records are parsed lazily, so CsvHelperException surfaces here, inside the try. Only
            // the first row is read. A file with just a header gives null, and that null leaves
            // the cache empty, so the next call reads the file again.
            m_appInformation = records.FirstOrDefault();
          }
          catch (CsvHelperException ex) {
            logger.Info(ex, "[Ignore]");
            // A parse error returns null without caching anything, so a later call retries the
            // file.
            return null;
          }
        }
      }

      return m_appInformation;
    }

    private static void Initialize(string folder)
    {
      var allExistsFiles = FilesIntoStorage.All(fileName => File.Exists(Path.Combine(folder, fileName)));
      if (!allExistsFiles)
        throw new ApplicationException("Failed to create 'LocalLinkerDataSource'");
    }

    public LocalLinkerDataSource(LocalDataSourceRegistry owner)
    {
      _owner = owner;
      _log = _owner.GetLogger();
    }

    public void Initialize()
    {
      // Проверяем наличие файлов
      Initialize(LocalDataSourceRegistry.DataSourceDirectory);
    }
    #endregion [.ctor]

    #region IPartLocalDataSource
    public Logger GetLogger()
    {
      return _log;
    }

    /// <summary>This code added to correctly implement the disposable pattern.</summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Proper way - GC.SuppressFinalize(this)")]
    public void TryDisposed()
    {
      if (!_disposed)
        return;
      throw new ObjectDisposedException("Object is already disposed");
    }
    #endregion IPartLocalDataSource

    public bool TryRetrieveLinkerTimestamp(out DateTime dt)
    {
      TryDisposed();
      // On failure the out value stays at default(DateTime).
      dt = default(DateTime);

      var appInfo = GetAppInfo();
      if (appInfo == null)
        return false;

      dt = appInfo.LinkerTimestamp;
      return true;
    }

    [CanBeNull]
    public string GetVersionBlock()
    {
      TryDisposed();

      var appInfo = GetAppInfo();
      if (appInfo == null)
        return null;

      return appInfo.VersionBlock;
    }

    [CanBeNull]
    public AppInformation GetApp(bool recreate)
    {
      TryDisposed();

      var appInfo = GetAppInfo();
      // The rewrite runs only when no row is available and recreate is true. For example, a
      // corrupt file gives null, the current linker timestamp is written, the cache is cleared,
      // and GetAppInfo parses the fresh file.
      if (appInfo == null && recreate) {
        DateTime linkerDate;
        if (!AssemblyLinker.TryRetrieveLinkerTimestamp(out linkerDate))
          throw new ApplicationException("Failed to retrieve linker timestamp");

        if (Recreate(linkerDate))
          appInfo = GetAppInfo();

        // If the rewritten file still cannot be read, the method throws instead of returning null.
        if (appInfo == null)
          throw new ApplicationException("Failed to recreate [LocalLinkerDataSource]");
      }

      return appInfo;
    }

    public bool Recreate(DateTime dt)
    {
      TryDisposed();

      lock (m_lock) {
        var folder = LocalDataSourceRegistry.DataSourceDirectory;
        var dataSource = CsvDataSourceBuilder.Instance;

        // 1. Удаляем если существуют все файлы
        Truncate(folder);

        // 2. Вновь создаём файлы
        Recreate(folder, dataSource, dt);

        // The cache is cleared after writing, so readers that reach the lock next load the new row
        // instead of the old one.
        m_appInformation = null;
      }

      // Always true here, because delete and write failures surface as exceptions.
      return true;
    }

    private static void Truncate(string folder)
    {
      foreach (var fileName in FilesIntoStorage) {
        var srcFileName = Path.Combine(folder, fileName);
        // Only existing files are deleted, so a first run with an empty folder passes.
        if (File.Exists(srcFileName))
          File.Delete(srcFileName);
      }
    }

    private static void Recreate(string folder, ICsvDataSourceBuilder dataSource, DateTime dt)
    {
      // 'app.csv': пишем версию + метка сборки
      var versionBlock = AssemblyLinker.GetVersionBlock();
      var entry = new AppInformation {
        LinkerTimestamp = dt,
        VersionBlock = versionBlock
      };

      // The header and the single record are each closed by NextRecord. Disposing the writer
      // flushes the file before the caller releases the lock.
      using (var sw = new StreamWriter(Path.Combine(folder, AppFile))) {
        var writer = dataSource.CreateWriter(sw);

        writer.WriteHeader<AppInformation>();
        writer.NextRecord();
        writer.WriteRecord(entry);
        writer.NextRecord();
      }
    }

    #region private
    private void Dispose(bool disposing)
    {
      if (_disposed)
        return;

      _disposed = true;
    }

    ~LocalLinkerDataSource()
    {
      Dispose(false);
    }
    #endregion private
  }
}
