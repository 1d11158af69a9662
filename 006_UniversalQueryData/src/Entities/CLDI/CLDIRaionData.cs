/*
 * Holds one record keyed by region code, district code and its own code, with a name.
 */
namespace UniversalQuery.Data.Entities.CLDI
{
	public class CLDIRaionData
	{
		public string RegionCode { get; set; }
		public string DistrictCode { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }
	}
}
