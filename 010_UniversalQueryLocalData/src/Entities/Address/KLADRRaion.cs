/*
 * Represents a raion within a region, identified by region code and raion code; Name takes no part
 * in equality or hashing. A shared blank instance and a per-region placeholder stand in where
 * there is no real raion.
 */
namespace UniversalQuery.LocalData.Entities.Address
{
  using System;

  public class KLADRRaion: IKLADREntity
  {
    public static readonly string EmptyName = "<Без района>";

    public static KLADRRaion Empty
    {
      get
      {
        return m_empty;
      }
    }

    static readonly KLADRRaion m_empty = new KLADRRaion { RegionCode = "", Code = "", Name = "" };

    public static KLADRRaion GetNone(KLADRRegion region)
    {
      // The placeholder copies the region's code into both RegionCode and Code; a null region
      // throws NullReferenceException.
      return new KLADRRaion { RegionCode = region.Code, Code = region.Code, Name = EmptyName };
    }

    internal KLADRRaion() { }

    public string RegionCode { get; set; }

    public string Code { get; set; }

    public string Name { get; set; }

    public KLADRRaion Copy()
    {
      return (KLADRRaion)base.MemberwiseClone();
    }

    public override string ToString()
    {
      if (string.IsNullOrEmpty(RegionCode) && string.IsNullOrEmpty(Code) && string.IsNullOrEmpty(Name))
      {
        return string.Empty;
      }
      return string.Format("{1} ({0})", Code, Name);
    }

    /// <summary>
    /// Assumes other is non-null. The public Equals checks that and also requires the exact same
    /// runtime type, so a subclass never equals a base instance.
    /// </summary>
    protected bool Equals(KLADRRaion other)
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
      return this.Equals((KLADRRaion)obj);
    }

    public override int GetHashCode()
    {
      return (RegionCode != null ? RegionCode.GetHashCode() : 0) ^ (Code != null ? Code.GetHashCode() : 0);
    }
  }
}
