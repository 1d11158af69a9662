/*
 * Describes one claim type: type name and code, full and short names, and a Disabled flag.
 */
namespace UniversalQuery.Data.Entities
{
  public class ClaimTypeData
  {
    public string TypeName { get; set; }
    public string TypeCode { get; set; }
    public string Name { get; set; }
    public string ShortName { get; set; }
    public bool Disabled { get; set; }
  }
}
