using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;
using UniversalQuery.LocalData.Entities.Address;

namespace UniversalQuery.LocalData
{
  /// <summary>
  /// Address classifier (KLADR) over "kladr.csv": codes SS RRR GGG PPP (region, raion, city,
  /// settlement) and SS RRR GGG PPP UUUU for a street. The file is read once per process.
  /// </summary>
  class LocalKLADRDataSource : ILocalKLADRDataSource
  {
    private const string CurrentClassName = "[LocalKLADRDataSource] ";
    private const string KladrFile = "kladr.csv";

    private const int RegionLevel = 1;
    private const int RaionLevel = 2;
    private const int CityLevel = 3;
    private const int SettlementLevel = 4;
    private const int StreetLevel = 5;

    private static readonly object m_lock = new object();
    private static volatile Dictionary<string, KladrItem> m_items;

    /// <summary>
    /// Resolving the data folder throws when it is missing.
    /// </summary>
    private static string KladrPath
    {
      get { return Path.Combine(LocalDataSourceRegistry.DataSourceDirectory, KladrFile); }
    }

    private readonly LocalDataSourceRegistry _owner;
    private readonly Logger _log;
    private bool _disposed;

    public LocalKLADRDataSource(LocalDataSourceRegistry owner)
    {
      _owner = owner;
      _log = _owner.GetLogger();
    }

    public void Initialize()
    {
      if (!File.Exists(KladrPath))
        throw new ApplicationException("Failed to create 'LocalKLADRDataSource'");
    }

    /// <summary>
    /// Never throws: a missing file or folder turns the address search off.
    /// </summary>
    public bool Exists()
    {
      TryDisposed();
      try
      {
        return File.Exists(KladrPath);
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// Rows whose name starts with the text, ignoring case, by level, name and code. It runs on a
    /// timer thread, so a failure is logged and gives no rows.
    /// </summary>
    public IEnumerable<AddressPartIndexSearch> Search(string text)
    {
      TryDisposed();
      try
      {
        if (string.IsNullOrWhiteSpace(text))
          return new List<AddressPartIndexSearch>();

        var items = GetItems();
        var search = text.Trim();
        return items.Values
                    .Where(p => p.NAME.StartsWith(search, StringComparison.InvariantCultureIgnoreCase))
                    .OrderBy(p => p.Level).ThenBy(p => p.NAME).ThenBy(p => p.CODE)
                    .Select(p => ToSearch(items, p))
                    .ToList();
      }
      catch (Exception ex)
      {
        _log.Error(ex, CurrentClassName + "Failed to search: " + text);
        return new List<AddressPartIndexSearch>();
      }
    }

    /// <summary>
    /// The existing levels from the region down to the code itself; the postcode is the nearest
    /// one from the code upwards, "" when none (or the code is unknown).
    /// </summary>
    public IEnumerable<IKLADREntity> GetAllParent(string code, out string postcode, KLADRWithReduction reduction)
    {
      TryDisposed();
      var chain = GetChain(GetItems(), code);
      postcode = GetPostcode(chain);
      return chain.Select(p => ToEntity(p, reduction)).ToList();
    }

    private static AddressPartIndexSearch ToSearch(Dictionary<string, KladrItem> items, KladrItem item)
    {
      var chain = GetChain(items, item.CODE);
      var postcode = GetPostcode(chain);
      var address = new ParsedAddress
      {
        PostalCode = postcode,
        AddressPart = chain.Select(p => new ParsedAddressPart { Level = p.Level, Id = p.CODE, Reduction = p.SOCR, Name = p.NAME }).ToList()
      };
      return new AddressPartIndexSearch
      {
        Id = item.CODE,
        Level = item.Level,
        Name = item.NAME,
        Reduction = item.SOCR,
        PostalCode = postcode,
        FullName = address.ToString()
      };
    }

    private static List<KladrItem> GetChain(Dictionary<string, KladrItem> items, string code)
    {
      var chain = new List<KladrItem>();
      KladrItem item;
      if (string.IsNullOrEmpty(code) || !items.TryGetValue(code, out item))
        return chain;

      // The ancestors are the code with its lower segments zeroed.
      foreach (var parent in new[] { ZeroFrom(code, 2), ZeroFrom(code, 5), ZeroFrom(code, 8), code.Substring(0, 11) })
      {
        KladrItem found;
        if (parent != code && items.TryGetValue(parent, out found) && !chain.Contains(found))
          chain.Add(found);
      }
      chain.Add(item);
      return chain;
    }

    private static string GetPostcode(List<KladrItem> chain)
    {
      var withIndex = chain.LastOrDefault(p => !string.IsNullOrEmpty(p.INDEX));
      return withIndex == null ? string.Empty : withIndex.INDEX;
    }

    /// <summary>
    /// The 11-digit code with the digits from the position on set to zero.
    /// </summary>
    private static string ZeroFrom(string code, int position)
    {
      return code.Substring(0, position).PadRight(11, '0');
    }

    private static IKLADREntity ToEntity(KladrItem item, KLADRWithReduction reduction)
    {
      var name = reduction == KLADRWithReduction.OnlyName ? item.NAME : item.SOCR + " " + item.NAME;
      switch (item.Level)
      {
        case RegionLevel:
          return new KLADRRegion { Code = item.CODE, Name = name };
        case RaionLevel:
          return new KLADRRaion { RegionCode = ZeroFrom(item.CODE, 2), Code = item.CODE, Name = name };
        case CityLevel:
          return new KLADRCity { RaionCode = ZeroFrom(item.CODE, 5), Code = item.CODE, Name = name };
        case SettlementLevel:
          return new KLADRSettlement { CityCode = ZeroFrom(item.CODE, 8), Code = item.CODE, Name = name };
        default:
          return new KLADRStreet { SettlementCode = item.CODE.Substring(0, 11), Code = item.CODE, Name = name };
      }
    }

    private static Dictionary<string, KladrItem> GetItems()
    {
      if (m_items != null)
        return m_items;

      lock (m_lock)
      {
        if (m_items != null)
          return m_items;

        var items = new Dictionary<string, KladrItem>();
        using (var sr = new StreamReader(KladrPath))
        {
          foreach (var item in CsvDataSourceBuilder.Instance.CreateReader(sr).GetRecords<KladrItem>())
          {
            item.Level = item.CODE.Length == 15 ? StreetLevel
              : item.CODE.Substring(8, 3) != "000" ? SettlementLevel
              : item.CODE.Substring(5, 3) != "000" ? CityLevel
              : item.CODE.Substring(2, 3) != "000" ? RaionLevel
              : RegionLevel;
            items[item.CODE] = item;
          }
        }
        m_items = items;
      }
      return m_items;
    }

    #region IDisposable

    public Logger GetLogger()
    {
      return _log;
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    public void TryDisposed()
    {
      if (!_disposed)
        return;

      throw new ObjectDisposedException("Object is already disposed");
    }

    private void Dispose(bool disposing)
    {
      _disposed = true;
    }

    ~LocalKLADRDataSource()
    {
      Dispose(false);
    }
    #endregion

    private class KladrItem
    {
      public string CODE { get; set; }

      public string NAME { get; set; }

      public string SOCR { get; set; }

      public string INDEX { get; set; }

      [CsvHelper.Configuration.Attributes.Ignore]
      public int Level { get; set; }
    }
  }

  public interface ILocalKLADRDataSource : IPartLocalDataSource
  {
    /// <summary>
    /// The classifier file is in the data folder.
    /// </summary>
    bool Exists();

    IEnumerable<AddressPartIndexSearch> Search(string text);

    IEnumerable<IKLADREntity> GetAllParent(string code, out string postcode, KLADRWithReduction reduction);
  }
}
