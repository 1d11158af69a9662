/*
 * Finds every part builder type in the loaded assemblies, creates one of each per instance, and
 * runs them all against a fresh registry in Build. It also makes an updated copy of a zip archive
 * by adding the local data directory's files under the application's name, marked by a ".U" name
 * suffix. Build, Inject and the two name helpers first call TryDisposed, so they throw
 * ObjectDisposedException after Dispose.
 */
namespace UniversalQuery.LocalData
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using UniversalQuery.Data.Entities.Application;
  using UniversalQuery.Framework;
  using NLog;
  using ICSharpCode.SharpZipLib.Zip;

  public class LocalDataSourceBuilder : IDisposable
  {
    private const string UPDATED = ".U";
    private const string CurrentClassName = "[LocalDataSourceBuilder] ";
    private static Dictionary<Type, ObjectActivator> m_partLocalBuilders;
    private readonly Logger _log;
    private readonly List<IPartLocalBuilder> _sources;
    private bool _disposed;
    private static readonly object m_lock = new object();

    /// <summary>
    /// The map is built once per process with double-checked locking and then reused, so assemblies
    /// loaded after the first access are not scanned. Each activator wraps the first constructor
    /// that GetConstructors returns.
    /// </summary>
    static Dictionary<Type, ObjectActivator> PartLocalBuilders
    {
      get
      {
        if(m_partLocalBuilders == null)
        {
          lock(m_lock)
          {
            if(m_partLocalBuilders == null)
            {
              var dictionary = new Dictionary<Type, ObjectActivator>();
              foreach(var asm in System.AppDomain.CurrentDomain.GetAssemblies())
              {
                foreach(var type in asm.GetTypes())
                {
                  // Interfaces and abstract classes have no constructor to call.
                  if(type.IsAbstract || type.GetInterface(typeof(IPartLocalBuilder).FullName) == null)
                  {
                    continue;
                  }
                  var activator = UniversalQuery.Framework.Activator.CreateInstance(type.GetConstructors()[0]);
                  dictionary.Add(type, activator);
                }
              }
              m_partLocalBuilders = dictionary;
            }
          }
        }
        return m_partLocalBuilders;
      }
    }

    public LocalDataSourceBuilder(Logger log)
    {
      this._log = log;
      // One builder per discovered type, each handed this instance through the activator; Build
      // runs them in the order the dictionary yields them.
      var builders = PartLocalBuilders;
      _sources = new List<IPartLocalBuilder>(builders.Count);
      foreach(var objectActivator in builders.Values)
      {
        var source = (IPartLocalBuilder)objectActivator.Invoke(this);
        this._sources.Add(source);
      }
    }

    public Logger GetLogger()
    {
      return this._log;
    }

    public void Build(SchemeSource scheme)
    {
      TryDisposed();
      // Each Build gets its own registry, and disposing it at the end disposes every data source
      // the builders requested from it.
      using(var registry = new LocalDataSourceRegistry(this._log))
      {
        foreach(var partLocalBuilder in this._sources)
        {
          partLocalBuilder.TryDisposed();
          partLocalBuilder.Build(registry, scheme);
        }
      }
    }

    public string GetNameWithoutUpdate(string actualName)
    {
      TryDisposed();
      var name = Path.GetFileNameWithoutExtension(actualName);
      // Example: "C:\d\data.U.zip" gives name "data.U", which is cut to "data" plus ".zip", giving
      // "data.zip". The directory is dropped in this case, while names without the suffix come
      // back whole.
      if(!name.EndsWith(UPDATED))
      {
        return actualName;
      }
      var ext = Path.GetExtension(actualName);
      var result = name.Substring(0, name.Length - UPDATED.Length) + ext;
      return result;
    }

    public string GetTargetFile(string source)
    {
      TryDisposed();
      var path = Path.GetDirectoryName(source);
      var name = Path.GetFileNameWithoutExtension(source);
      var ext = Path.GetExtension(source);
      // The suffix goes before the extension: "C:\d\data.zip" becomes "C:\d\data.U.zip", which
      // GetNameWithoutUpdate turns back into "data.zip".
      var target = Path.Combine(path, (name + UPDATED) + ext);
      return target;
    }

    public bool Inject(AppName appName, string zipFile, string targetZipFile, string[] skipList)
    {
      TryDisposed();
      // DataSourceDirectory throws DirectoryNotFoundException if the configured path is missing,
      // before any zip file is checked.
      var localPath = LocalDataSourceRegistry.DataSourceDirectory;
      var appNameString = appName.Name();
      var directory = false;
      var fileAttributes = File.GetAttributes(localPath);
      if(fileAttributes.HasFlag(FileAttributes.Directory))
      {
        directory = true;
      }
      if(!File.Exists(zipFile))
      {
        this._log.Warn(CurrentClassName + "Not found source file: " + zipFile);
        return false;
      }
      // Any existing target is replaced. From here on each failure is logged as a warning and
      // returned as false instead of thrown, and a failure after the copy leaves the copied target
      // in place.
      if(File.Exists(targetZipFile))
      {
        try
        {
          File.Delete(targetZipFile);
        }
        catch(Exception exception)
        {
          this._log.Warn(exception, CurrentClassName + "Failed to delete file: " + targetZipFile);
          return false;
        }
      }
      try
      {
        File.Copy(zipFile, targetZipFile);
      }
      catch(Exception exception)
      {
        this._log.Warn(exception, CurrentClassName + "Failed to copy file: " + zipFile + " to " + targetZipFile);
        return false;
      }
      var inPath = LocalDataSourceRegistry.DataSourceDirectoryName;
      try
      {
        using(var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(targetZipFile))
        {
          zip.BeginUpdate();
          if(!directory)
          {
            var storage = Path.Combine(appNameString, inPath);
            zip.Add(localPath, storage);
          }
          else
          {
            // special logic for skip files or put into directory
            var skipFullPaths = new List<string>();
            // skipList must not be null. Its entries are relative to the data directory. They and
            // the paths Directory.GetFiles returns are made absolute so they can match. Matching is
            // exact and case-sensitive.
            foreach(var skip in skipList)
            {
              skipFullPaths.Add(Path.GetFullPath(Path.Combine(localPath, skip)));
            }
            // Only files directly inside the directory are added, without searching
            // subdirectories; each is stored as appName, storage name and file name combined.
            foreach(var file in Directory.GetFiles(localPath))
            {
              if (skipFullPaths.Contains(Path.GetFullPath(file)))
              {
                continue;
              }
              var storage = Path.Combine(appNameString, inPath, Path.GetFileName(file));
              zip.Add(file, storage);
            }
          }
          // Changes made after BeginUpdate are written to the archive only here.
          zip.CommitUpdate();
        }
      }
      catch(Exception exception)
      {
        this._log.Warn(exception, CurrentClassName + "Failed to path file: " + zipFile + " to " + targetZipFile);
        return false;
      }
      return true;
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    public void TryDisposed()
    {
      if(!_disposed)
      {
        return;
      }
      throw new ObjectDisposedException("Object is already disposed");
    }

    /// <summary>
    /// Disposes each part builder once, but not from the finalizer. Later calls do nothing.
    /// </summary>
    void Dispose(bool disposing)
    {
      if(_disposed)
      {
        return;
      }
      if(disposing)
      {
        foreach(var source in _sources)
        {
          source.Dispose();
        }
      }
      _disposed = true;
    }

    ~LocalDataSourceBuilder()
    {
      Dispose(false);
    }
  }
}
