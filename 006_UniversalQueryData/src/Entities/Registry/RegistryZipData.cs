/*
 * Holds a stored file by ID: its name, zip bytes and MD5 bytes.
 */
namespace UniversalQuery.Data.Entities.Registry
{
	public class RegistryZipData
	{
		public long ID { get; set; }
		public string FileName { get; set; }
		public byte[] Zip { get; set; }
		public byte[] Md5 { get; set; }
	}
}
