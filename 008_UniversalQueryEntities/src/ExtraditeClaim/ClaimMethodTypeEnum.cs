/*
 * Lists the pension-issue claim kind, with value 6 and a Display code string.
 */
using System.ComponentModel.DataAnnotations;

namespace UniversalQuery.Entities.ExtraditeClaim
{
    public enum ClaimMethodTypeEnum
    {
        [Display(Description = "Заявление о выдаче пенсии", Name = "000006")]
        ExtraditePensionRequest = 6
    }
}
