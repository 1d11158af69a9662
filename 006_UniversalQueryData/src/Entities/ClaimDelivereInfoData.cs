/*
 * Groups a delivery type with an error code and message, all plain strings.
 */
namespace UniversalQuery.Data.Entities
{
  public class ClaimDelivereInfoData
  {
    public string Type { get; set; }
    public string ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
  }
}
