using System.Collections.Generic;

namespace Legacy.Request.Storage.Entities
{
    /// <summary>
    /// Вид отсканированного документа
    /// </summary>
    public class ScanDocumentType : ReferenceEntity
    {
        public const string ClaimScan = "CLAIM";
        public const string StatementAboutDeliveryOfPensionScan = "DELIVERY";
        public const string ConsentToProcessingOfPersonalData = "CONSENT";
        public const string PassportCode = "PASSPORT";
        public const string SnilsCode = "SNILS";
        public const string WorkBookCode = "WORKBOOK";
        public const string CertificateOfMarriageCode = "MARRIAGE";
        public const string CertificateOfEmployment = "EMPLOYMENT";
        public const string MilitaryIDCode = "MILITARY";
        public const string BirthCertificateCode = "BIRTH";
        public const string DocumentsOfEducationalInstitutionCode = "EDUCATION";
        public const string ResidencePermitCode = "RESIDENCE";
        public const string DeathCertificateCode = "DEATH";

        /// <summary>
        /// Любой другой документ; только его название можно изменить.
        /// </summary>
        public const string AnyCode = "ANY";

        public const string AnyName = "Другой документ";

        /// <summary>
        /// The codes of the named documents; the rows with other codes are the "other" documents.
        /// </summary>
        public static readonly IEnumerable<string> AllCode = new[]
        {
            ClaimScan, StatementAboutDeliveryOfPensionScan, ConsentToProcessingOfPersonalData, PassportCode, SnilsCode,
            WorkBookCode, CertificateOfMarriageCode, CertificateOfEmployment, MilitaryIDCode, BirthCertificateCode,
            DocumentsOfEducationalInstitutionCode, ResidencePermitCode, DeathCertificateCode
        };

        /// <summary>
        /// Основа имени файла изображения.
        /// </summary>
        public string Mask { get; set; }

        /// <summary>
        /// Порядок в списке документов.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// Удостоверение, дающее право на льготы (ИТУ).
        /// </summary>
        public bool IsITU { get; set; }
    }
}
