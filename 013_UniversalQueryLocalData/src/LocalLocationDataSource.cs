/*
 * Resolves a six-digit postal index to a ReRaItem by reading location.csv into a process-wide
 * lookup that is built once, under a lock, on first use. GetIndex groups the CSV rows by index
 * and, within each index, keys the items by their COUNT value. FindFirst checks the disposed flag,
 * validates the input, fetches that table and returns the item with the largest key. The table is
 * static and shared by every instance; each instance only tracks its own disposed flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CsvHelper.Configuration;
using JetBrains.Annotations;
using NLog;
using UniversalQuery.LocalData.Entities.CLDI;

namespace UniversalQuery.LocalData
{
  class LocalLocationDataSource : ILocalLocationDataSource
  {
    /// <summary>
    /// Every file named here must exist in the data folder, or Initialize throws.
    /// </summary>
    private static readonly string[] FilesIntoStorage = new[]
    {
      "location.csv",
    };

    public LocalLocationDataSource(LocalDataSourceRegistry owner)
    {
      _owner = owner;
      _log = _owner.GetLogger();
    }

    public void Initialize()
    {
      Initialize(LocalDataSourceRegistry.DataSourceDirectory);
    }

    //------------------------------------------------------------------------- 

    #region [.GetIndex implementation.]

    private static readonly object m_lock = new object();

    /// <summary>
    /// key=index, value=< key - count, value object>
    /// </summary>
    private static volatile Dictionary<string, Dictionary<int, ReRaItem>> m_searchIndex;

    /// <summary>
    /// Double-checked locking: the volatile field is read without the lock, then checked again
    /// inside it so only one thread parses the file. The field is assigned only after the table is
    /// complete.
    /// </summary>
    private static Dictionary<string, Dictionary<int, ReRaItem>> GetIndex()
    {
      if (m_searchIndex != null) 
        return m_searchIndex;

      lock (m_lock)
      {
        if (m_searchIndex != null)// to avoid double initialize
          return m_searchIndex;

        var log = LogManager.GetCurrentClassLogger();
        var folder = LocalDataSourceRegistry.DataSourceDirectory;
        var factory = CsvDataSourceBuilder.Instance;
        Initialize(folder);
        var localIndex = new Dictionary<string, Dictionary<int, ReRaItem>>();
        using (var sr = new StreamReader(Path.Combine(folder, LocationFile)))
        {
          // COUNT is a string, so its descending order is textual ("9" comes before "10"). This
          // order decides which row keeps a count when two rows collide below.
          var items = factory.CreateReader(sr)
                             .GetRecords<LocationItem>()
                             .OrderBy(p => p.RE)
                             .ThenBy(p => p.RA)
                             .ThenBy(p => p.INDEX)
                             .ThenByDescending(p => p.COUNT);
          foreach (var item in items)
          {
            if (item.RA.Equals("999"))
              continue;

            int re, ra, count;
            string index;
            // A row whose RE, RA or COUNT is not an integer is logged and skipped rather than
            // aborting the whole load.
            try
            {
              re = int.Parse(item.RE);
              ra = int.Parse(item.RA);
              index = item.INDEX;
              count = int.Parse(item.COUNT);
            }
            catch (Exception ex)
            {
              log.Warn(ex, CurrentClassName + "Failed to parsed location item");                
              continue;
            }
            // Only exactly six digits pass: "399057" is kept, while "39905" is dropped.
            if (!INDEX.IsMatch(index)) 
              continue;
            var entry = localIndex.FirstOrDefault(p => p.Key.Equals(index));
            Dictionary<int, ReRaItem> internalIndex;
            // A missing key makes FirstOrDefault return the default pair (null key, null value),
            // which is compared here to mean "not found".
            if (entry.Equals(new KeyValuePair<string, Dictionary<int, ReRaItem>>()))
            {
              internalIndex = new Dictionary<int, ReRaItem>();
              localIndex.Add(index, internalIndex);
            }
            else
              internalIndex = entry.Value;

            // Counts are made unique within an index by stepping upward. If two rows for "399057"
            // both have COUNT 5, the first keeps 5 and the second is stored at 6, or higher if 6
            // is taken.
            while (!internalIndex.FirstOrDefault(p => p.Key.Equals(count)).Equals(new KeyValuePair<int, ReRaItem>())) 
              ++count;
            
            internalIndex.Add(count, ReRaItem.Get(re, ra));
          }
        }
        m_searchIndex = localIndex;
      }
      return m_searchIndex;
    }

    /// <summary>
    /// it checks that all required files exist in the folder
    /// </summary>
    private static void Initialize(string folder)
    {
      if (!FilesIntoStorage.All(fileName => File.Exists(Path.Combine(folder, fileName))))
        throw new ApplicationException("Failed to create 'LocalLocationDataSource'");
    }
    #endregion

    //-------------------------------------------------------------------------

    #region IDisposable

    public NLog.Logger GetLogger()
    {
      return _log;
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Returns quietly while the object is live and throws once Dispose has run.
    /// </summary>
    public void TryDisposed()
    {
      if (!_disposed) 
        return;

      throw new ObjectDisposedException("Object is already disposed");
    }
  
    [CanBeNull]
    public ReRaItem FindFirst(string index)
    {
      TryDisposed();
      // A null or empty index skips the format check, still triggers loading, and then matches no
      // key, so the method returns null.
      if (!string.IsNullOrEmpty(index) && !INDEX.IsMatch(index))
      {
        _log.Warn(CurrentClassName + "Значение: {0} не может быть почтовым индексом", index);
        return null;
      }

      var result = GetIndex().FirstOrDefault(p => p.Key.Equals(index));
      if (result.Equals(new KeyValuePair<string, Dictionary<int, ReRaItem>>()))
        return null;
      
      // The largest key wins. With keys 3 and 12, the item stored at 12 is returned.
      var highest = result.Value.OrderByDescending(p => p.Key).FirstOrDefault();
      if (highest.Equals(new KeyValuePair<int, ReRaItem>()))
        return null;

      return highest.Value;
    }

    /// <summary>
    /// Only sets the flag; no other state is released, and the finalizer takes the same path.
    /// </summary>
    private void Dispose(bool disposing)
    {
      if (_disposed) 
        return;

      _disposed = true;
    }

    ~LocalLocationDataSource()
    {
      Dispose(false);
    }
    #endregion

    /// <summary>
    /// Each CSV row is mapped with every field read as text; numbers are parsed later in GetIndex.
    /// </summary>
    private class LocationItem
    {
      public string RE { get; set; }
        
      public string RA { get; set; }
      
      public string INDEX{ get; set; }
        
      public string COUNT { get; set; }
    }

    private const string CurrentClassName = "[LocalLocationDataSource] ";
    private readonly LocalDataSourceRegistry _owner;
    private readonly Logger               _log;
    private const         string LocationFile = "location.csv";
    private static readonly Regex  INDEX          = new Regex(@"^\d{6}$", RegexOptions.Compiled);
    private bool _disposed;
  }

  public interface ILocalLocationDataSource : IPartLocalDataSource, IDisposable
  {
    /// <summary>
    /// it searches location object by full index
    /// example:
    /// - 399057 - return location exactly equals index
    /// </summary>
    /// <param name="index">postal index</param>
    ReRaItem FindFirst(string index);
  }
}
