/*
 * Describes one registry file for XML serialization: its name, date, organisation, status, DBF and
 * MD5 bytes, and the rows read from it. The constructor sets Org to empty, Dat to now and Status
 * to 0. Error and JsonMetadata use the same CDATA-twin pattern as ClaimListData.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using JetBrains.Annotations;
using UniversalQuery.Framework;

namespace UniversalQuery.Data.Entities.Registry
{
	[Serializable]
	public class RegistryListData
	{
		public RegistryListData()
		{
			Org = string.Empty;
			Dat = DateTime.Now;
			Status = 0;
		}

		[NotNull]
		public string FileName { get; set; }

		public DateTime Dat { get; set; }

		[NotNull]
		public string Org { get; set; }

		public int Status { get; set; }

		[CanBeNull, XmlIgnore]
		public string Error { get; set; }

		[XmlElement("Error")]
		public XmlCDataSection ErrorCDATA
		{
			get
			{
				// A null Error writes no element. Otherwise the cleaned text is wrapped in CDATA.
				if (Error == null) return null;
				var svalue = RegexHelper.ReplaceHexadecimalSymbols(Error);
				var newdoc = new XmlDocument();
				return newdoc.CreateCDataSection(svalue);
			}
			set { Error = value.Value; }
		}

		public byte[] DBF { get; set; }
		public byte[] MD5bytes { get; set; }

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

		/// <summary>
		/// Items may be null, but any list present holds no null rows.
		/// </summary>
		[CanBeNull, ItemNotNull]
		public List<RegistryItemData> Items { get; set; }
	}
}
