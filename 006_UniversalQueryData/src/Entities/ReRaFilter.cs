/*
 * Parses a Region and Raion pair either from a digit string or from a numeric division code.
 * HasValue is true only when both parts were found.
 */
using System.Text.RegularExpressions;

namespace UniversalQuery.Data.Entities
{
  public struct ReRaFilter
  {
    private static readonly Regex OnlyDigits = new Regex("^\\d*$", RegexOptions.Compiled);

    public static readonly int All = 99;

    public readonly int? Region;
    public readonly int? Raion;

    public bool HasValue
    {
      get
      {
        return Region.HasValue && Raion.HasValue;
      }
    }

    /// <summary>
    /// Empty strings and strings with non-digits give no values. Three or more digits set Region
    /// from the first three, and six or more set Raion from the next three; "045012" gives 45 and
    /// 12, while "0451" gives Region 45 only.
    /// </summary>
    public ReRaFilter(string reRa = null)
    {
      Region = null;
      Raion = null;
      if (string.IsNullOrEmpty(reRa))
        return;
      if (!OnlyDigits.IsMatch(reRa))
        return;
      if (reRa.Length > 2)
        Region = int.Parse(reRa.Substring(0, 3));
      if (reRa.Length > 5)
        Raion = int.Parse(reRa.Substring(3, 3));
    }

    /// <summary>
    /// Takes Region from the first two decimal digits and Raion from the seventh to ninth; for
    /// example, 123456789 gives 12 and 789. A Raion of 000 becomes null, and fewer than nine digits
    /// make Substring throw.
    /// </summary>
    public ReRaFilter(long? division)
    {
      Region = null;
      Raion = null;
      if (!division.HasValue)
        return;
      var str = division.Value.ToString();
      Region = int.Parse(str.Substring(0, 2));
      Raion = int.Parse(str.Substring(6, 3));
      if (Raion == 0)
        Raion = null;
    }
  }
}
