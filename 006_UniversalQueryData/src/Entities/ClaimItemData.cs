/*
 * Holds one incoming claim whose Body is an XML document in bytes, along with applicant names and
 * dates, Reg and Rai codes, status, type and code. UpdateMD5 parses Body and stamps each
 * LinkToDocument element with an md5 attribute, computed from its referenced files and its Name
 * text. It then writes the re-serialized XML back into Body. GetMD5 reads those attributes back as
 * a map from lowercased file name to hash bytes, so it finds only values already written into the
 * XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace UniversalQuery.Data.Entities
{
  public class ClaimItemData
  {
    public byte[] Body { get; set; }
    public DateTime Dat { get; set; }
    public string Org { get; set; }
    public int Reg { get; set; }

    public int Rai { get; set; }

    public string Snils { get; set; }
    public string FName { get; set; }
    public string LName { get; set; }
    public string MName { get; set; }
    public DateTime BDate { get; set; }
    public DateTime RDate { get; set; }
    public int Status { get; set; }

    public string ClaimType { get; set; }
    public string ClaimCode { get; set; }

    /// <summary>
    /// files must hold every referenced file under its lowercased Name, joined to folder through
    /// Path.Combine when folder is not empty. The dictionary indexer throws for a missing key.
    /// </summary>
    public void UpdateMD5(IDictionary<string, byte[]> files, string folder)
    {
      var document = new XmlDocument();
      using (var ms = new MemoryStream(Body))
        document.Load(ms);
      foreach (XmlElement linkToDocument in document.SelectNodes("//LinkToDocument")
        )
      {
        // Uses a fresh MD5 per link: file bytes are fed in document order, then the link's Name
        // text as UTF-8 closes the hash. Example: files a.pdf then b.pdf with Name X give the MD5
        // of a.pdf's bytes, b.pdf's bytes and "X" in that sequence, so reordering the Images/File
        // entries changes the result.
        using (var md5 = MD5.Create())
        {
          foreach (XmlElement fileName in linkToDocument.SelectNodes("Images/File/Name"))
          {
            string key = fileName.InnerText.ToLowerInvariant();
            if (!string.IsNullOrEmpty(folder)) key = Path.Combine(folder, key);
            byte[] fileBytes = files[key];
            md5.TransformBlock(fileBytes, 0, fileBytes.Length, fileBytes, 0);
          }
          // A link with no Name child makes SelectSingleNode return null, and this line then
          // throws.
          var bytes = Encoding.UTF8.GetBytes(linkToDocument.SelectSingleNode("Name").InnerText);
          md5.TransformFinalBlock(bytes, 0, bytes.Length);
          linkToDocument.SetAttribute("md5", Convert.ToBase64String(md5.Hash));
        }
      }
      // Body is replaced by the whole re-serialized document rather than patched in place.
      using (var ms = new MemoryStream())
      {
        document.Save(ms);
        Body = ms.ToArray();
      }
    }

    public IDictionary<string, byte[]> GetMD5()
    {
      var document = new XmlDocument();
      using (var ms = new MemoryStream(Body))
        document.Load(ms);
      return GetMD5(document);
    }

    /// <summary>
    /// Each file name under a link maps to that link's hash, so files in the same link get equal
    /// values. Keys carry no folder prefix, and a name that appears twice makes Dictionary.Add
    /// throw ArgumentException.
    /// </summary>
    public static IDictionary<string, byte[]> GetMD5(XmlDocument body)
    {
      var md5 = new Dictionary<string, byte[]>();
      foreach (XmlElement linkToDocument in body.SelectNodes("//LinkToDocument"))
        foreach (XmlElement file in linkToDocument.SelectNodes("Images/File/Name"))
        {
          var name = file.InnerText.ToLowerInvariant();
          byte[] bytes = Convert.FromBase64String(linkToDocument.GetAttribute("md5"));
          md5.Add(name, bytes);
        }
      return md5;
    }

    public string DocumentMarks { get; set; }
  }
}
