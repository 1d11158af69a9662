/*
 * Represents a top-level CLDI region identified by Code alone, with a shared blank instance and
 * two fixed region codes as constants. Equality and hashing ignore Name.
 */
namespace UniversalQuery.LocalData.Entities.CLDI
{
  public class CLDIRegion: ICLDIEntity
  {
    public static readonly string EmptyName = "<Без региона>";
    public static readonly string MoscowCode = "87";
    public static readonly string MoscowRegionCode = "60";

    public static CLDIRegion Empty
    {
      get
      {
        return m_empty;
      }
    }

    static readonly CLDIRegion m_empty = new CLDIRegion { Code = "", Name = "" };

    public CLDIRegion() { }

    public string Code { get; set; }

    public string Name { get; set; }

    public CLDIRegion Copy()
    {
      return (CLDIRegion)base.MemberwiseClone();
    }

    /// <summary>
    /// Blank when both Code and Name are null or empty; otherwise just Name.
    /// </summary>
    public override string ToString()
    {
      if (string.IsNullOrEmpty(Code) && string.IsNullOrEmpty(Name))
      {
        return string.Empty;
      }
      return Name;
    }

    protected bool Equals(CLDIRegion other)
    {
      // object.Equals treats two null codes as equal, and a null Code also hashes to 0, so the two
      // stay consistent.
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
      return this.Equals((CLDIRegion)obj);
    }

    public override int GetHashCode()
    {
      if (Code == null)
      {
        return 0;
      }
      return Code.GetHashCode();
    }
  }
}
