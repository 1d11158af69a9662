/*
 * Describes one division by its code, name, Lvl and Parent numbers.
 */
namespace UniversalQuery.Data.Entities
{
  public class DivisionData
  {
    public int Code { get; set; }

    public string Name { get; set; }

    public int Lvl { get; set; }

    public int Parent { get; set; }

    /// <summary>
    /// Formats the code in parentheses followed by the name; for example, Code 5 and Name "North"
    /// give "(5) North".
    /// </summary>
    public override string ToString()
    {
      return string.Format("({0}) {1}", Code, Name);
    }
  }
}
