/*
 * Represents a district within a CLDI region, keyed by region code and district code; equality and
 * hashing ignore Name. Placeholders can be built from a region, a numeric region id or a region
 * code string. IsEmptyName recognises the placeholder's name.
 */
namespace UniversalQuery.LocalData.Entities.CLDI
{
  using System;

  public class CLDIDistrict: ICLDIEntity
  {
    public static readonly string EmptyName = "<Без округа>";
    public static CLDIDistrict Empty
    {
      get
      {
        return m_empty;
      }
    }
    static readonly CLDIDistrict m_empty = new CLDIDistrict { RegionCode = "", Code = "", Name = "" };

    /// <summary>
    /// Treats null, empty, and EmptyName in any letter case as empty.
    /// </summary>
    public static bool IsEmptyName(string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        return true;
      }
      if (EmptyName.Equals(name, StringComparison.InvariantCultureIgnoreCase))
      {
        return true;
      }
      return false;
    }

    public static CLDIDistrict GetNone(CLDIRegion region)
    {
      return GetNone(region.Code);
    }

    internal static CLDIDistrict GetNone(int id)
    {
      // Only ids 1 through 99 fit the two-digit code; 0 or 100 throws ApplicationException.
      if (id < 1 || id > 99)
      {
        throw new ApplicationException("'Region' must be in the range [01..99]");
      }
      // Adding 100 pads to two digits. Id 5 gives "105", whose two characters from index 1 are
      // "05"; id 42 gives "42".
      return GetNone((100 + id).ToString().Substring(1, 2));
    }

    internal static CLDIDistrict GetNone(string region)
    {
      return new CLDIDistrict { RegionCode = region, Code = region, Name = EmptyName };
    }

    public CLDIDistrict() { }

    public string RegionCode { get; set; }

    public string Code { get; set; }

    public string Name { get; set; }

    public CLDIDistrict Copy()
    {
      return (CLDIDistrict)base.MemberwiseClone();
    }

    public override string ToString()
    {
      if (string.IsNullOrEmpty(RegionCode) && string.IsNullOrEmpty(Code) && string.IsNullOrEmpty(Name))
      {
        return string.Empty;
      }
      // Unlike the address entities, this shows only Name, without the code.
      return Name;
    }

    protected bool Equals(CLDIDistrict other)
    {
      if (!string.Equals(this.RegionCode, other.RegionCode))
      {
        return false;
      }
      return string.Equals(this.Code, other.Code);
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }
      if (object.ReferenceEquals(this, obj))
      {
        return true;
      }
      if (obj.GetType() != this.GetType())
      {
        return false;
      }
      return this.Equals((CLDIDistrict)obj);
    }

    public override int GetHashCode()
    {
      return (RegionCode != null ? RegionCode.GetHashCode() : 0) ^ (Code != null ? Code.GetHashCode() : 0);
    }
  }
}
