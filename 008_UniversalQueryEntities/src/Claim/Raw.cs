/*
 * Maps an XML document rooted at "Request" onto RequestModelRaw for XmlSerializer. Each property
 * mirrors one element by name and keeps its text mostly unconverted. Most values stay strings,
 * including dates, codes, the SNILS number and bank details, so malformed text in them does not
 * stop deserialization. Only the int-typed members are parsed while reading. Attached documents
 * arrive as nested LinkToDocumentModelRaw items, each carrying its own list of ImageFileModelRaw
 * files. ClaimMethodTypeEnum pairs each claim kind in this namespace with a Display Name code
 * string and a Description title.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace UniversalQuery.Entities.Claim
{
    /// <summary>
    /// XmlRoot binds the class to a root element named "Request"; XmlSerializer rejects a document
    /// whose root has another name.
    /// </summary>
    [XmlRoot("Request")]
    public class RequestModelRaw
    {
        /// <summary>
        /// Simplified is read as plain text, so any content, including an empty element,
        /// deserializes without conversion.
        /// </summary>
        [XmlElement("Simplified")]
        public string Simplified { get; set; }

        /// <summary>
        /// ClaimMethod arrives as a string, not as ClaimMethodTypeEnum, so nothing ties its value
        /// to an enum member while reading.
        /// </summary>
        [XmlElement("ClaimMethod")]
        public string ClaimMethod { get; set; }

        /// <summary>
        /// ClaimDate stays raw text; no date parsing happens here, so any format or an invalid date
        /// passes through unchanged.
        /// </summary>
        [XmlElement("ClaimDate")]
        public string ClaimDate { get; set; }

        /// <summary>
        /// ORGCOD is kept exactly as sent, separators included.
        /// </summary>
        [XmlElement("ORGCOD")]
        public string ORGCOD { get; set; }

        [XmlElement("DPTCOD")]
        public string DPTCOD { get; set; }

        [XmlElement("TDPTCOD")]
        public string TDPTCOD { get; set; }

        [XmlElement("NameDPT")]
        public string NameDPT { get; set; }

        [XmlElement("ClaimType")]
        public string ClaimType { get; set; }

        /// <summary>
        /// Citizenship_Claimer_Type is an int. A missing element leaves it at 0, while an empty or
        /// non-numeric element makes XmlSerializer throw for the whole document.
        /// </summary>
        [XmlElement("Citizenship_Claimer_Type")]
        public int Citizenship_Claimer_Type { get; set; }

        [XmlElement("Citizenship_Claimer_First")]
        public string Citizenship_Claimer_First { get; set; }

        [XmlElement("Citizenship_Claimer_Second")]
        public string Citizenship_Claimer_Second { get; set; }

        [XmlElement("NameLast_Claimer_Main")]
        public string NameLast_Claimer_Main { get; set; }

        [XmlElement("NameFirst_Claimer_Main")]
        public string NameFirst_Claimer_Main { get; set; }

        [XmlElement("Patronymic_Claimer_Main")]
        public string Patronymic_Claimer_Main { get; set; }

        [XmlElement("Gender_Claimer_Main")]
        public string Gender_Claimer_Main { get; set; }

        /// <summary>
        /// BirthDate_Claimer_Main and RetirementDate_Claimer_Main are strings like ClaimDate, so
        /// they are not validated as dates here.
        /// </summary>
        [XmlElement("BirthDate_Claimer_Main")]
        public string BirthDate_Claimer_Main { get; set; }

        [XmlElement("RetirementDate_Claimer_Main")]
        public string RetirementDate_Claimer_Main { get; set; }

        /// <summary>
        /// SNILS_Claimer_Notexists is a string rather than a bool, so whatever flag text the sender
        /// uses is kept as is.
        /// </summary>
        [XmlElement("SNILS_Claimer_Notexists")]
        public string SNILS_Claimer_Notexists { get; set; }

        /// <summary>
        /// SNILS_Claimer_Main may contain dashes or spaces. SnilsHelper.CleanSnils removes every
        /// non-digit, so both forms reduce to the same digits.
        /// </summary>
        [XmlElement("SNILS_Claimer_Main")]
        public string SNILS_Claimer_Main { get; set; }

        [XmlElement("Country_Claimer_Birth")]
        public string Country_Claimer_Birth { get; set; }

        /// <summary>
        /// As with each TypeEnterAddress_* member, 0 is both the default for a missing element and
        /// a possible sent value, so the two cases cannot be told apart.
        /// </summary>
        [XmlElement("TypeEnterAddress_Claimer_Birth")]
        public int TypeEnterAddress_Claimer_Birth { get; set; }

        [XmlElement("RegionName_Claimer_Birth")]
        public string RegionName_Claimer_Birth { get; set; }

        [XmlElement("DistrictName_Claimer_Birth")]
        public string DistrictName_Claimer_Birth { get; set; }

        [XmlElement("CityName_Claimer_Birth")]
        public string CityName_Claimer_Birth { get; set; }

        [XmlElement("SettlementName_Claimer_Birth")]
        public string SettlementName_Claimer_Birth { get; set; }

        /// <summary>
        /// Место рождения в свобобной форме
        /// </summary>
        [XmlElement("PlaceBirth_Claimer_Rus")]
        public string PlaceBirth_Claimer_Rus { get; set; }

        /// <summary>
        /// Место рождения в свобобной форме. Устарело
        /// </summary>
        [XmlElement("PlaceBirth_Claimer_Foreign")]
        [Obsolete]
        public string PlaceBirth_Claimer_Foreign_Obsolete { get; set; }

        /// <summary>
        /// The PermanentResidence, TemporaryResidence and ActualResidence groups repeat the same
        /// element set, differing only by suffix. A field added to one group is not added to the
        /// others.
        /// </summary>
        [XmlElement("Country_Claimer_PermanentResidence")]
        public string Country_Claimer_PermanentResidence { get; set; }

        [XmlElement("TypeEnterAddress_Claimer_PermanentResidence")]
        public int TypeEnterAddress_Claimer_PermanentResidence { get; set; }

        [XmlElement("RegionName_Claimer_PermanentResidence")]
        public string RegionName_Claimer_PermanentResidence { get; set; }

        [XmlElement("DistrictName_Claimer_PermanentResidence")]
        public string DistrictName_Claimer_PermanentResidence { get; set; }

        [XmlElement("CityName_Claimer_PermanentResidence")]
        public string CityName_Claimer_PermanentResidence { get; set; }

        [XmlElement("SettlementName_Claimer_PermanentResidence")]
        public string SettlementName_Claimer_PermanentResidence { get; set; }

        [XmlElement("StreetName_Claimer_PermanentResidence")]
        public string StreetName_Claimer_PermanentResidence { get; set; }

        [XmlElement("HouseName_Claimer_PermanentResidence")]
        public string HouseName_Claimer_PermanentResidence { get; set; }

        [XmlElement("HousingName_Claimer_PermanentResidence")]
        public string HousingName_Claimer_PermanentResidence { get; set; }

        [XmlElement("ApartmentName_Claimer_PermanentResidence")]
        public string ApartmentName_Claimer_PermanentResidence { get; set; }

        /// <summary>
        /// PostIndex is kept as text, so leading zeros survive.
        /// </summary>
        [XmlElement("PostIndex_Claimer_PermanentResidence")]
        public string PostIndex_Claimer_PermanentResidence { get; set; }

        /// <summary>
        /// Адрес регистрации по месту жительства с 1 января 2009 года свобобной форме
        /// </summary>
        [XmlElement("ResidenceAddress_Claimer_ForeignRus")]
        public string ResidenceAddress_Claimer_ForeignRus { get; set; }

        /// <summary>
        /// Адрес регистрации по месту жительства с 1 января 2009 года свобобной форме. Устарело
        /// </summary>
        [XmlElement("ResidenceAddress_Claimer_Foreign")]
        [Obsolete]
        public string ResidenceAddress_Claimer_Foreign_Obsolete { get; set; }

        /// <summary>
        /// Адрес регистрации по месту жительства до убытия адрес
        /// </summary>
        [XmlElement("ResidenceAddress_Claimer_BeforeDeparture")]
        public string ResidenceAddress_Claimer_BeforeDeparture { get; set; }

        /// <summary>
        /// The TemporaryResidence group follows the same layout and int-versus-string rules as
        /// PermanentResidence.
        /// </summary>
        [XmlElement("Country_Claimer_TemporaryResidence")]
        public string Country_Claimer_TemporaryResidence { get; set; }

        [XmlElement("TypeEnterAddress_Claimer_TemporaryResidence")]
        public int TypeEnterAddress_Claimer_TemporaryResidence { get; set; }

        [XmlElement("RegionName_Claimer_TemporaryResidence")]
        public string RegionName_Claimer_TemporaryResidence { get; set; }

        [XmlElement("DistrictName_Claimer_TemporaryResidence")]
        public string DistrictName_Claimer_TemporaryResidence { get; set; }

        [XmlElement("CityName_Claimer_TemporaryResidence")]
        public string CityName_Claimer_TemporaryResidence { get; set; }

        [XmlElement("SettlementName_Claimer_TemporaryResidence")]
        public string SettlementName_Claimer_TemporaryResidence { get; set; }

        [XmlElement("StreetName_Claimer_TemporaryResidence")]
        public string StreetName_Claimer_TemporaryResidence { get; set; }

        [XmlElement("HouseName_Claimer_TemporaryResidence")]
        public string HouseName_Claimer_TemporaryResidence { get; set; }

        [XmlElement("HousingName_Claimer_TemporaryResidence")]
        public string HousingName_Claimer_TemporaryResidence { get; set; }

        [XmlElement("ApartmentName_Claimer_TemporaryResidence")]
        public string ApartmentName_Claimer_TemporaryResidence { get; set; }

        [XmlElement("PostIndex_Claimer_TemporaryResidence")]
        public string PostIndex_Claimer_TemporaryResidence { get; set; }

        /// <summary>
        /// The ActualResidence group follows the same layout; its TypeEnterAddress int has the same
        /// 0-or-throw behavior.
        /// </summary>
        [XmlElement("Country_Claimer_ActualResidence")]
        public string Country_Claimer_ActualResidence { get; set; }

        [XmlElement("TypeEnterAddress_Claimer_ActualResidence")]
        public int TypeEnterAddress_Claimer_ActualResidence { get; set; }

        [XmlElement("RegionName_Claimer_ActualResidence")]
        public string RegionName_Claimer_ActualResidence { get; set; }

        [XmlElement("DistrictName_Claimer_ActualResidence")]
        public string DistrictName_Claimer_ActualResidence { get; set; }

        [XmlElement("CityName_Claimer_ActualResidence")]
        public string CityName_Claimer_ActualResidence { get; set; }

        [XmlElement("SettlementName_Claimer_ActualResidence")]
        public string SettlementName_Claimer_ActualResidence { get; set; }

        [XmlElement("StreetName_Claimer_ActualResidence")]
        public string StreetName_Claimer_ActualResidence { get; set; }

        [XmlElement("HouseName_Claimer_ActualResidence")]
        public string HouseName_Claimer_ActualResidence { get; set; }

        [XmlElement("HousingName_Claimer_ActualResidence")]
        public string HousingName_Claimer_ActualResidence { get; set; }

        [XmlElement("ApartmentName_Claimer_ActualResidence")]
        public string ApartmentName_Claimer_ActualResidence { get; set; }

        [XmlElement("PostIndex_Claimer_ActualResidence")]
        public string PostIndex_Claimer_ActualResidence { get; set; }

        /// <summary>
        /// The identification document fields are all strings. DocumentIssueDate stays unparsed,
        /// like ClaimDate.
        /// </summary>
        [XmlElement("DocumentName_Claimer_Identification")]
        public string DocumentName_Claimer_Identification { get; set; }

        [XmlElement("DocumentSeries_Claimer_Identification")]
        public string DocumentSeries_Claimer_Identification { get; set; }

        [XmlElement("DocumentNumber_Claimer_Identification")]
        public string DocumentNumber_Claimer_Identification { get; set; }

        /// <summary>
        /// Because DocumentIssueDate is a string, comparing or ordering it needs explicit parsing
        /// first.
        /// </summary>
        [XmlElement("DocumentIssueDate_Claimer_Identification")]
        public string DocumentIssueDate_Claimer_Identification { get; set; }

        [XmlElement("DocumentIssueWho_Claimer_Identification")]
        public string DocumentIssueWho_Claimer_Identification { get; set; }

        [XmlElement("DocumentDivCode_Claimer_Identification")]
        public string DocumentDivCode_Claimer_Identification { get; set; }

        [XmlElement("PhoneNumber_Claimer_General")]
        public string PhoneNumber_Claimer_General { get; set; }

        [XmlElement("EMail_Claimer_General")]
        public string EMail_Claimer_General { get; set; }

        /// <summary>
        /// QualifyingInformation_Claimer, PensionKind_Granting and ConsiderAsPartOfPension are
        /// ints. A missing element gives 0, and empty text makes deserialization fail.
        /// </summary>
        [XmlElement("QualifyingInformation_Claimer")]
        public int QualifyingInformation_Claimer { get; set; }

        [XmlElement("PensionKind_Granting")]
        public int PensionKind_Granting { get; set; }

        [XmlElement("ConsiderAsPartOfPension")]
        public int ConsiderAsPartOfPension { get; set; }

        /// <summary>
        /// Pension_Granting is a string while Pension_Granting_Old is an int. The two elements are
        /// therefore read under different rules: free text versus a number that must parse.
        /// </summary>
        [XmlElement("Pension_Granting")]
        public string Pension_Granting { get; set; }

        [XmlElement("Pension_Granting_Old")]
        public int Pension_Granting_Old { get; set; }

        [XmlElement("Pension_Group_Recalculate")]
        public string Pension_Group_Recalculate { get; set; }

        [XmlElement("Pension_FSD_Recalculate")]
        public string Pension_FSD_Recalculate { get; set; }

        [XmlElement("Dependents_Claimer_Status")]
        public string Dependents_Claimer_Status { get; set; }

        /// <summary>
        /// Dependents_Claimer_Count is a string, so a non-numeric count is accepted at this stage.
        /// </summary>
        [XmlElement("Dependents_Claimer_Count")]
        public string Dependents_Claimer_Count { get; set; }

        /// <summary>
        /// XmlArray and XmlArrayItem expect a &lt;LinkToDocuments&gt; wrapper holding
        /// &lt;LinkToDocument&gt; children. If the wrapper is missing, the property stays null, so
        /// readers need a null check before iterating.
        /// </summary>
        [XmlArray("LinkToDocuments")]
        [XmlArrayItem("LinkToDocument")]
        public LinkToDocumentModelRaw[] LinkToDocuments { get; set; }

        #region Statement Of Delivery

        /// <summary>
        /// Type_Statement_Of_Delivery is an int, with the same 0-on-missing and throw-on-empty
        /// behavior as the other int members.
        /// </summary>
        [XmlElement("Type_Statement_Of_Delivery")]
        public int Type_Statement_Of_Delivery { get; set; }

        [XmlElement("Statement_Of_Delivery_BankName")]
        public string Statement_Of_Delivery_BankName { get; set; }

        [XmlElement("Statement_Of_Delivery_Recipient")]
        public string Statement_Of_Delivery_Recipient { get; set; }

        /// <summary>
        /// Account numbers are strings, so their full length and leading zeros are kept, which a
        /// numeric type could not guarantee.
        /// </summary>
        [XmlElement("Statement_Of_Delivery_AccountNumber")]
        public string Statement_Of_Delivery_AccountNumber { get; set; }

        [XmlElement("Statement_Of_Delivery_CorrespondingAccount")]
        public string Statement_Of_Delivery_CorrespondingAccount { get; set; }

        [XmlElement("Statement_Of_Delivery_BIK")]
        public string Statement_Of_Delivery_BIK { get; set; }

        [XmlElement("Statement_Of_Delivery_INN")]
        public string Statement_Of_Delivery_INN { get; set; }

        [XmlElement("Statement_Of_Delivery_KPP")]
        public string Statement_Of_Delivery_KPP { get; set; }

        [XmlElement("Statement_Of_Delivery_OKPO")]
        public string Statement_Of_Delivery_OKPO { get; set; }

        /// <summary>
        /// Statement_Of_Delivery_TypePension is an int in the middle of an otherwise string-valued
        /// block, so an empty element here fails the whole document.
        /// </summary>
        [XmlElement("Statement_Of_Delivery_TypePension")]
        public int Statement_Of_Delivery_TypePension { get; set; }

        [XmlElement("Statement_Of_Delivery_FullAddress")]
        public string Statement_Of_Delivery_FullAddress { get; set; }

        [XmlElement("Statement_Of_Delivery_OrgName")]
        public string Statement_Of_Delivery_OrgName { get; set; }

        #endregion
    }

    /// <summary>
    /// Describes one attached document: its Name element plus an &lt;Images&gt; wrapper whose
    /// &lt;File&gt; children become ImageFileModelRaw items.
    /// </summary>
    public class LinkToDocumentModelRaw
    {
        [XmlElement("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Images stays null when the &lt;Images&gt; wrapper is absent.
        /// </summary>
        [XmlArray("Images")]
        [XmlArrayItem("File")]
        public ImageFileModelRaw[] Images { get; set; }
    }

    /// <summary>
    /// Only the Name child of a &lt;File&gt; element is read; XmlSerializer skips other child
    /// elements of File by default.
    /// </summary>
    public class ImageFileModelRaw
    {
        [XmlElement("Name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Other namespaces declare enums with this same name, so a using directive decides which one a
    /// file resolves. The integer values are separate from the Name code strings.
    /// </summary>
    public enum ClaimMethodTypeEnum
    {
        /// <summary>
        /// PensionRequest has value 0, which is also the default of an unassigned variable of this
        /// enum type, so an unset value reads as PensionRequest.
        /// </summary>
        [Display(Description = "Заявление о назначении пенсии", Name = "000000")]
        PensionRequest = 0,

        [Display(Description = "Заявление о назначении пенсии (без документов)", Name = "000007")]
        PensionRequestNoDocs = 7
    }
}
