/*
 * Maps the mark characters '0', '1' and '2' to labels meaning not yet checked, accepted and not
 * accepted. The static constructor builds this map once.
 */
using System.Collections.Generic;

namespace UniversalQuery.Data.Entities
{
  public static class MarkTypes
  {
    public static readonly char Empy;
    public static readonly char Adopted;
    public static readonly char NotAccepted;
    private static readonly IDictionary<char, string> TypeMap;

    static MarkTypes()
    {
      Empy = '0';
      Adopted = '1';
      NotAccepted = '2';
      TypeMap = new Dictionary<char, string>
      {
        {
          Empy,
          "Еще не проверено"
        },
        {
          Adopted,
          "Принят"
        },
        {
          NotAccepted,
          "Не принят"
        }
      };
    }

    /// <summary>
    /// Any other character returns the fallback label "Не определен".
    /// </summary>
    public static string GetMarkType(char mark)
    {
      string str = null;
      MarkTypes.TypeMap.TryGetValue(mark, out str);
      return str ?? "Не определен";
    }
  }
}
