/*
 * Carries one claim's stored fields: identifiers, type and method code, status and version
 * numbers, XML body and comment, owner and organization strings, marks, comments, an optional
 * attached file with its MD5 bytes, and a Del number. ChangeStatementState reads its ID, type,
 * method code, status, version, Snils and Body.
 */
using System;
using System.Xml;

namespace UniversalQuery.Data.Entities
{
  public class ClaimBodyData
  {
    public long ID { get; set; }
    public string ClaimType { get; set; }
    public string ClaimMethodCode { get; set; }
    public int Status { get; set; }
    public int Version { get; set; }
    public string Org { get; set; }
    public string Snils { get; set; }
    public string Owner { get; set; }
    public XmlDocument Body { get; set; }
    public XmlDocument Comment { get; set; }
    public DateTime Income { get; set; }
    public string Filename { get; set; }
    public string DocumentMarks { get; set; }
    public string Comments { get; set; }

    public string FileContentsName { get; set; }
    public byte[] FileContents { get; set; }
    public byte[] Md5Bytes { get; set; }

    public int Del { get; set; }
  }
}
