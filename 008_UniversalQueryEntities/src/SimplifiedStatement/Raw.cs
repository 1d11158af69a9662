/*
 * Maps an XML document rooted at "SimplifiedStatement" for XmlSerializer. It carries a subset of
 * the Request fields: claim method, date, department codes, name parts and SNILS, all kept as raw
 * strings. Its own LinkToDocumentModelRaw and ImageFileModelRaw repeat the Claim namespace shapes,
 * but as separate types they cannot be assigned to one another.
 */
using System.Xml.Serialization;

namespace UniversalQuery.Entities.SimplifiedStatement
{
    [XmlRoot("SimplifiedStatement")]
    public class SimplifiedStatementRaw
    {
        /// <summary>
        /// SchemeVersion is read from an attribute on the root element, not from a child element.
        /// </summary>
        [XmlAttribute("SchemeVersion")]
        public string SchemeVersion { get; set; }

        [XmlElement("ClaimMethod")]
        public string ClaimMethod { get; set; }

        [XmlElement("ClaimDate")]
        public string ClaimDate { get; set; }

        [XmlElement("DPTCOD")]
        public string DPTCOD { get; set; }

        [XmlElement("TDPTCOD")]
        public string TDPTCOD { get; set; }

        [XmlElement("NameDPT")]
        public string NameDPT { get; set; }

        [XmlElement("NameLast_Claimer_Main")]
        public string NameLast_Claimer_Main { get; set; }

        [XmlElement("NameFirst_Claimer_Main")]
        public string NameFirst_Claimer_Main { get; set; }

        [XmlElement("Patronymic_Claimer_Main")]
        public string Patronymic_Claimer_Main { get; set; }

        [XmlElement("SNILS_Claimer_Main")]
        public string SNILS_Claimer_Main { get; set; }

        /// <summary>
        /// When the &lt;LinkToDocuments&gt; wrapper is missing, the array stays null.
        /// </summary>
        [XmlArray("LinkToDocuments")]
        [XmlArrayItem("LinkToDocument")]
        public LinkToDocumentModelRaw[] LinkToDocuments { get; set; }
    }

    /// <summary>
    /// One attached document: a Name plus an &lt;Images&gt; wrapper of &lt;File&gt; entries.
    /// </summary>
    public class LinkToDocumentModelRaw
    {
        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlArray("Images")]
        [XmlArrayItem("File")]
        public ImageFileModelRaw[] Images { get; set; }
    }

    /// <summary>
    /// Only the Name child of each &lt;File&gt; is captured.
    /// </summary>
    public class ImageFileModelRaw
    {
        [XmlElement("Name")]
        public string Name { get; set; }
    }
}
