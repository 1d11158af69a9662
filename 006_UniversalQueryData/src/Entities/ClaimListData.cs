/*
 * Describes one claim file for XML serialization: its name, date, codes, status, ZIP and MD5
 * bytes, and an optional parsed item. Error and JsonMetadata are kept as plain strings marked
 * XmlIgnore. The serializer reads and writes them only through their CDATA twins, so free text
 * goes out as CDATA sections.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using JetBrains.Annotations;
using UniversalQuery.Framework;

namespace UniversalQuery.Data.Entities
{
	[Serializable]
	public class ClaimListData
	{
		public ClaimListData()
		{
			Org = Snils = string.Empty;
			Dat = DateTime.Now;
			Reg = Rai = Status = 0;
		}

		[NotNull]
		public string FileName { get; set; }

		public DateTime Dat { get; set; }

		[NotNull]
		public string Org { get; set; }

		public int Reg { get; set; }

		public int Rai { get; set; }

		[NotNull]
		public string Snils { get; set; }

		public int Status { get; set; }

		[CanBeNull, XmlIgnore]
		public string Error { get; set; }

		[XmlElement("Error")]
		public XmlCDataSection ErrorCDATA
		{
			get
			{
				// A null Error yields a null section, so no Error element is written. Otherwise
				// the text passes through RegexHelper.ReplaceHexadecimalSymbols and is wrapped in
				// a CDATA section made by a throwaway XmlDocument. The JsonMetadata twin below
				// works the same way.
				if (Error == null) return null;
				var svalue = RegexHelper.ReplaceHexadecimalSymbols(Error);
				var newdoc = new XmlDocument();
				return newdoc.CreateCDataSection(svalue);
			}
			set { Error = value.Value; }
		}

		public byte[] ZIP { get; set; }
		public byte[] MD5bytes { get; set; }

		[NotNull]
		public string ClaimType { get; set; }
		[NotNull]
		public string ClaimCode { get; set; }
		[CanBeNull, XmlIgnore]
		public string JsonMetadata { get; set; }

		[XmlElement("JsonMetadata")]
		public XmlCDataSection JsonMetadataCDATA
		{
			get
			{
				if (JsonMetadata == null) return null;
				var svalue = RegexHelper.ReplaceHexadecimalSymbols(JsonMetadata);
				var newdoc = new XmlDocument();
				return newdoc.CreateCDataSection(svalue);
			}
			set { JsonMetadata = value.Value; }
		}

		[CanBeNull]
		public ClaimItemData Item { get; set; }
	}
}
