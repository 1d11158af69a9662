/*
 * Represents a city within a raion, identified by the pair of raion code and city code. It also
 * offers a shared blank instance and a per-raion placeholder. Equality and hashing read only the
 * two codes, so Name affects nothing but ToString.
 */
namespace UniversalQuery.LocalData.Entities.Address
{
  using System;

  public class KLADRCity: IKLADREntity
  {
    /// <summary>
    /// True only for MoscowName, ignoring case under the invariant culture; null or empty input
    /// gives false.
    /// </summary>
    public static bool IsMagicCity(string city)
    {
      if (string.IsNullOrEmpty(city))
      {
        return false;
      }
      if (city.Equals(MoscowName, StringComparison.InvariantCultureIgnoreCase))
      {
        return true;
      }
      return false;
    }

    public static readonly string EmptyName = "<Без города>";
    public static readonly string MoscowName = "Москва";

    /// <summary>
    /// Every call returns the same shared object, so changing its properties changes it for all
    /// callers.
    /// </summary>
    public static KLADRCity Empty
    {
      get
      {
        return m_empty;
      }
    }

    static readonly KLADRCity m_empty = new KLADRCity { RaionCode = "", Code = "", Name = "" };

    public static KLADRCity GetNone(KLADRRaion raion)
    {
      // The placeholder takes the raion's code as its own Code too, so both codes match and the
      // XOR in GetHashCode gives 0.
      return new KLADRCity { RaionCode = raion.Code, Code = raion.Code, Name = EmptyName };
    }

    internal KLADRCity() { }

    public string RaionCode { get; set; }

    public string Code { get; set; }

    public string Name { get; set; }

    public KLADRCity Copy()
    {
      return (KLADRCity)base.MemberwiseClone();
    }

    public override string ToString()
    {
      if (string.IsNullOrEmpty(RaionCode) && string.IsNullOrEmpty(Code) && string.IsNullOrEmpty(Name))
      {
        return string.Empty;
      }
      // Name comes first: Code "12" with Name "A" gives "A (12)".
      return string.Format("{1} ({0})", Code, Name);
    }

    protected bool Equals(KLADRCity other)
    {
      if (!string.Equals(this.RaionCode, other.RaionCode))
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
      return this.Equals((KLADRCity)obj);
    }

    public override int GetHashCode()
    {
      return (RaionCode != null ? RaionCode.GetHashCode() : 0) ^ (Code != null ? Code.GetHashCode() : 0);
    }
  }
}
