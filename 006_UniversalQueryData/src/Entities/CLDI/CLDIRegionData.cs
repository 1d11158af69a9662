/*
 * Holds one region record as a code and a name.
 */
namespace UniversalQuery.Data.Entities.CLDI
{
	public class CLDIRegionData
	{
		public string Code { get; set; }
		public string Name { get; set; }
	}
}
