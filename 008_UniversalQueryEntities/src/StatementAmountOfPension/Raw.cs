/*
 * Maps an XML document rooted at "StatementAmountOfPension" onto a Raw class. Every value is a
 * string, so conversion cannot fail here. It has the same field set as the other single-statement
 * Raw classes, but only this root name binds to it.
 */
using System.Xml.Serialization;

namespace UniversalQuery.Entities.StatementAmountOfPension
{
    [XmlRoot("StatementAmountOfPension")]
    public class Raw
    {
        /// <summary>
        /// SchemeVersion is read from a root attribute rather than a child element.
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

        [XmlElement("NameLast_Claimer_Main")]
        public string NameLast_Claimer_Main { get; set; }

        [XmlElement("NameFirst_Claimer_Main")]
        public string NameFirst_Claimer_Main { get; set; }

        [XmlElement("Patronymic_Claimer_Main")]
        public string Patronymic_Claimer_Main { get; set; }

        [XmlElement("SNILS_Claimer_Main")]
        public string SNILS_Claimer_Main { get; set; }
    }
}
