/*
 * Represents a CLDI raion, keyed by region, district and raion codes together; the district code
 * may be absent. Equality and hashing use all three codes and ignore Name.
 */
namespace UniversalQuery.LocalData.Entities.CLDI
{
  using System;

  public class CLDIRaion: ICLDIEntity
  {
    public static readonly string EmptyName = "<Без района>";

    public static CLDIRaion Empty
    {
      get
      {
        return m_empty;
      }
    }

    static readonly CLDIRaion m_empty = new CLDIRaion { RegionCode = "", DistrictCode = "", Code = "", Name = "" };

    /// <summary>
    /// districtCode defaults to null, and null codes compare equal to each other, so such a
    /// placeholder matches only others that also have no district.
    /// </summary>
    public static CLDIRaion GetNone(CLDIRegion region, string districtCode = null)
    {
      return new CLDIRaion { RegionCode = region.Code, DistrictCode = districtCode, Code = region.Code, Name = EmptyName };
    }

    public CLDIRaion() { }

    public string RegionCode { get; set; }

    public string DistrictCode { get; set; }

    public string Code { get; set; }

    public string Name { get; set; }

    public CLDIRaion Copy()
    {
      return (CLDIRaion)base.MemberwiseClone();
    }

    public override string ToString()
    {
      // The result is blank only when all four properties are null or empty; otherwise it is Name
      // alone.
      if (string.IsNullOrEmpty(RegionCode) && string.IsNullOrEmpty(DistrictCode) && string.IsNullOrEmpty(Code) && string.IsNullOrEmpty(Name))
      {
        return string.Empty;
      }
      return Name;
    }

    protected bool Equals(CLDIRaion other)
    {
      if (!string.Equals(this.RegionCode, other.RegionCode))
      {
        return false;
      }
      if (!string.Equals(this.DistrictCode, other.DistrictCode))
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
      return this.Equals((CLDIRaion)obj);
    }

    public override int GetHashCode()
    {
      // For a placeholder, RegionCode and Code are the same string and cancel out in the XOR. That
      // leaves only the district code's hash, or 0 when it is null.
      return (RegionCode != null ? RegionCode.GetHashCode() : 0) ^ (DistrictCode != null ? DistrictCode.GetHashCode() : 0) ^ (Code != null ? Code.GetHashCode() : 0);
    }
  }
}
