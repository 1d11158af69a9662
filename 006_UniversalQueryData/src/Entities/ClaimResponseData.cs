/*
 * Holds one claim response: identifier, income time, status, optional output time, error text, and
 * a named data payload with its MD5 bytes.
 */
using System;

namespace UniversalQuery.Data.Entities
{
  public class ClaimResponseData
  {
    public long ID { get; set; }
    public DateTime Income { get; set; }
    public int Status { get; set; }
    public DateTime? Output { get; set; }
    public string Error { get; set; }
    public string FileName { get; set; }
    public byte[] Data { get; set; }
    public byte[] Md5 { get; set; }
  }
}
