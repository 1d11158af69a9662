/*
 * Holds a division filter string and an organization code as two public fields that nothing
 * validates.
 */
namespace UniversalQuery.Data
{
  public class DivisionOrOrgFilter
  {
    public string DivisionFilter;
    public string Org;
  }
}
