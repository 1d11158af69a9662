/*
 * Represents a settlement within a city, identified by city code and settlement code. It also
 * offers a shared blank instance and a per-city placeholder. Only the two codes count for equality
 * and hashing.
 */
namespace UniversalQuery.LocalData.Entities.Address
{
  using System;

  public class KLADRSettlement: IKLADREntity
  {
    public static readonly string EmptyName = "<Без населенного пункта>";
    public static KLADRSettlement Empty
    {
      get
      {
        return m_empty;
      }
    }

    static readonly KLADRSettlement m_empty = new KLADRSettlement { CityCode = "", Code = "", Name = "" };

    public static KLADRSettlement GetNone(KLADRCity city)
    {
      // The placeholder reuses the city's Code for both codes, so a placeholder for city "77"
      // equals any other placeholder for that city and hashes to 0.
      return new KLADRSettlement { CityCode = city.Code, Code = city.Code, Name = EmptyName };
    }

    internal KLADRSettlement() { }

    public string CityCode { get; set; }

    public string Code { get; set; }

    public string Name { get; set; }

    public KLADRSettlement Copy()
    {
      // MemberwiseClone copies the three string references; strings are immutable, so setting a
      // property on the copy leaves the original unchanged.
      return (KLADRSettlement)base.MemberwiseClone();
    }

    public override string ToString()
    {
      if (string.IsNullOrEmpty(CityCode) && string.IsNullOrEmpty(Code) && string.IsNullOrEmpty(Name))
      {
        return string.Empty;
      }
      return string.Format("{1} ({0})", Code, Name);
    }

    protected bool Equals(KLADRSettlement other)
    {
      if (!string.Equals(this.CityCode, other.CityCode))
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
      return this.Equals((KLADRSettlement)obj);
    }

    public override int GetHashCode()
    {
      return (CityCode != null ? CityCode.GetHashCode() : 0) ^ (Code != null ? Code.GetHashCode() : 0);
    }
  }
}
