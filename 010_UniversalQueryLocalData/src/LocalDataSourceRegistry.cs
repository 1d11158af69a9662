/*
 * Locates the local data directory from configuration and serves part data sources by type. The
 * set of source types is found once per process by scanning loaded assemblies. Each registry then
 * creates and caches sources on first request and disposes them all when it is disposed.
 */
namespace UniversalQuery.LocalData
{
  using System;
  using System.Collections.Generic;
  using System.Configuration;
  using System.IO;
  using System.Linq;
  using UniversalQuery.Framework;
  using NLog;

  public sealed class LocalDataSourceRegistry : IDisposable
  {
    public static readonly string DataSourceDirectoryName = "storage";
    const string CurrentClassName = "[LocalDataSourceRegistry] ";
    private static string m_dataSourceDirectory;
    private static readonly object m_lock = new object();
    readonly Logger _log;
    readonly Dictionary<Type, IPartLocalDataSource> _sources;
    bool _disposed;
    static Dictionary<Type, ObjectActivator> m_partLocalDataSources;

    public static string DataSourceDirectory
    {
      get
      {
        // The path is cached only once it is found to exist; if the exception is thrown the field
        // stays null and the next access tries again.
        if(m_dataSourceDirectory == null)
        {
          lock(m_lock)
          {
            if(m_dataSourceDirectory == null)
            {
              var keys = ConfigurationManager.AppSettings;
              string root;
              // The buildPath app setting, if present, overrides the application base directory
              // plus DataSourceDirectoryName; either one passes through ExpandVariables before the
              // existence check.
              if (keys.AllKeys.Contains("buildPath"))
              {
                root = keys["buildPath"];
              }
              else
              {
                root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DataSourceDirectoryName);
              }
              root = ConfigurationManagerExtention.ExpandVariables(root);
              // determine output directory
              if (!Directory.Exists(root))
              {
                throw new DirectoryNotFoundException(string.Format("Not found directory: {0}", root));
              }
              m_dataSourceDirectory = root;
            }
          }
        }
        return m_dataSourceDirectory;
      }
    }

    static Dictionary<Type, ObjectActivator> PartLocalDataSources
    {
      get
      {
        if(m_partLocalDataSources == null)
        {
          lock(m_lock)
          {
            if(m_partLocalDataSources == null)
            {
              var dictionary = new Dictionary<Type, ObjectActivator>();
              foreach(var asm in System.AppDomain.CurrentDomain.GetAssemblies())
              {
                foreach(var type in asm.GetTypes())
                {
                  if(!type.IsClass || type.IsAbstract)
                  {
                    continue;
                  }
                  if(type.GetInterface(typeof(IPartLocalDataSource).FullName) == null)
                  {
                    continue;
                  }
                  var activator = UniversalQuery.Framework.Activator.CreateInstance(type.GetConstructors()[0]);
                  dictionary.Add(type, activator);
                }
              }
              m_partLocalDataSources = dictionary;
            }
          }
        }
        return m_partLocalDataSources;
      }
    }

    public LocalDataSourceRegistry(Logger log)
    {
      this._log = log;
      this._sources = new Dictionary<Type, IPartLocalDataSource>(16);
    }

    /// <summary>
    /// Fetches or creates each source in array order and calls Initialize every time, so a repeated
    /// type is initialized again.
    /// </summary>
    public void Initialize(Type[] types)
    {
      foreach(var type in types)
      {
        var data = this.Get(type);
        data.Initialize();
      }
    }

    public T Get<T>() where T: IPartLocalDataSource
    {
      TryDisposed();
      var type = typeof(T);
      return (T)Get(type);
    }

    public IPartLocalDataSource Get(Type type)
    {
      IPartLocalDataSource result;
      if(!this._sources.ContainsKey(type))
      {
        var dictionary = PartLocalDataSources;
        ObjectActivator objectActivator = null;
        // Takes the first discovered type assignable to the requested one, so asking for an
        // interface picks whichever match the dictionary yields first.
        foreach(var keyValuePair in dictionary)
        {
          var candidate = keyValuePair.Key;
          if(!type.IsAssignableFrom(candidate))
          {
            continue;
          }
          objectActivator = keyValuePair.Value;
          break;
        }
        if(objectActivator == null)
        {
          var exception = new KeyNotFoundException("Not found: " + type + " into part source");
          this._log.Fatal(exception, CurrentClassName);
          throw exception;
        }
        result = (IPartLocalDataSource)objectActivator.Invoke(this);
        // Cached under the requested type, not the concrete one, so requests by two different base
        // types create two instances of the same class.
        this._sources[type] = result;
      }
      else
      {
        result = this._sources[type];
      }
      // The source is checked for disposal on every return; Get<T> alone also checks the registry.
      result.TryDisposed();
      return result;
    }

    public Logger GetLogger()
    {
      return this._log;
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

    void Dispose(bool disposing)
    {
      if(_disposed)
      {
        return;
      }
      // Sources are disposed whether or not disposing is true, including from the finalizer.
      foreach(var pair in _sources)
      {
        pair.Value.Dispose();
      }
      _disposed = true;
    }

    ~LocalDataSourceRegistry()
    {
      Dispose(false);
    }
  }
}
