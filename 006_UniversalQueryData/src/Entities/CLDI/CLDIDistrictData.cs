/*
 * Holds one district record as a region code, its own code and a name.
 */
namespace UniversalQuery.Data.Entities.CLDI
{
	public class CLDIDistrictData
	{
		public string RegionCode { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }
	}
}
