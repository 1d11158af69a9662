/*
 * Lists the simplified statement kinds. Each carries a Display Description title and a
 * six-character Name code. The integer values match the Name codes only up to 5. From 6 on they
 * diverge; for example, 6 carries "000008". So lookups by integer and lookups by Name give
 * different keys. Members 1, 2 and 4 repeat values and Names found in same-named enums of other
 * namespaces.
 */
using System.ComponentModel.DataAnnotations;

namespace UniversalQuery.Entities.SimplifiedStatement
{
    public enum ClaimMethodTypeEnum
    {
        [Display(Description = "Заявление о доставке пенсии", Name = "000001")]
        StatementAboutDeliveryOfPension = 1,

        [Display(Description = "Заявление об изменение номера счета в кредитной организации", Name = "000002")]
        StatementOfChangesInAccountNumber = 2,

        [Display(Description = "Заявление о запросе выплатного (пенсионного) дела", Name = "000003")]
        StatementOfPensionFile = 3,

        [Display(Description = "Заявление о выдаче справки о размере пенсии (иных выплат)", Name = "000004")]
        StatementAmountOfPension = 4,

        [Display(Description = "Заявление о выдаче гражданам справок по предоставлению набора социальных услуг",
            Name = "000005")]
        StatementAboutSocialServices = 5,
        
        /// <summary>
        /// StatementAboutRecalcPension has integer 6 but Name "000008", so code matching must pick
        /// one of the two consistently.
        /// </summary>
        [Display(Description = "Заявление о перерасчете размера пенсии",
            Name = "000008")]
        StatementAboutRecalcPension = 6,

        [Display(Description = "Заявление о переводе с одной пенсии на другую",
            Name = "000009")]
        StatementAboutChangePension = 7,

        [Display(Description = "Заявление о назначении другого вида пенсии",
            Name = "000010")]
        StatementAboutChangePensionType = 8,
    }
}
