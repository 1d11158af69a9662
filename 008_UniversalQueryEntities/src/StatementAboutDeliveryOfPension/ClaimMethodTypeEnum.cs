/*
 * Lists one statement kind with value 1 and a Display Name code string.
 */
using System.ComponentModel.DataAnnotations;

namespace UniversalQuery.Entities.StatementAboutDeliveryOfPension
{
    public enum ClaimMethodTypeEnum
    {
        [Display(Description = "Заявление о доставке пенсии", Name = "000001")]
        StatementAboutDeliveryOfPension = 1
    }
}
