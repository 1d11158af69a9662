/*
 * Exposes one shared CLDIHistoryFilter through Empty. It is created once when the type initializes
 * and returned on every read.
 */
namespace UniversalQuery.Data
{
  public class CLDIHistoryFilter
  {
    private static readonly CLDIHistoryFilter _empty = new CLDIHistoryFilter();

    public static CLDIHistoryFilter Empty
    {
      get
      {
        return _empty;
      }
    }
  }
}
