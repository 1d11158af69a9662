/*
 * Represents a top-level region identified by Code alone; Name is ignored by equality and hashing.
 * Unlike the lower levels it has no placeholder factory, only the shared Empty instance.
 */
namespace UniversalQuery.LocalData.Entities.Address
{
  using System;

  public class KLADRRegion: IKLADREntity
  {
    public static readonly string EmptyName = "<Без региона>";

    /// <summary>
    /// Compares against KLADRCity.MoscowName, so the name that marks the magic city also marks the
    /// magic region; case is ignored and null or empty gives false.
    /// </summary>
    public static bool IsMagicRegion(string region)
    {
      if (string.IsNullOrEmpty(region))
      {
        return false;
      }
      if (region.Equals(KLADRCity.MoscowName, StringComparison.InvariantCultureIgnoreCase))
      {
        return true;
      }
      return false;
    }

    public static KLADRRegion Empty
    {
      get
      {
        return m_empty;
      }
    }

    static readonly KLADRRegion m_empty = new KLADRRegion { Code = "", Name = "" };

    internal KLADRRegion() { }

    public string Code { get; set; }

    public string Name { get; set; }

    public KLADRRegion Copy()
    {
      return (KLADRRegion)base.MemberwiseClone();
    }

    public override string ToString()
    {
      if (string.IsNullOrEmpty(Code) && string.IsNullOrEmpty(Name))
      {
        return string.Empty;
      }
      return string.Format("{1} ({0})", Code, Name);
    }

    protected bool Equals(KLADRRegion other)
    {
      // object.Equals treats two null codes as equal and otherwise uses string equality, which is
      // ordinal.
      return object.Equals(this.Code, other.Code);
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
      return this.Equals((KLADRRegion)obj);
    }

    public override int GetHashCode()
    {
      // A null Code hashes to 0, which agrees with Equals, where two null codes compare equal.
      if (Code == null)
      {
        return 0;
      }
      return Code.GetHashCode();
    }
  }
}
