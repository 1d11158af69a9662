/*
 * Pairs a claim identifier and Snils with a named zip payload and its MD5 bytes.
 */
namespace UniversalQuery.Data.Entities
{
  public class ClaimZipData
  {
    public long ID { get; set; }
    public string FileName { get; set; }
    public byte[] Zip { get; set; }
    public byte[] Md5 { get; set; }
    public string Snils { get; set; }
  }
}
