/*
 * Lists one claim kind with value 0 and a Display Name code string.
 */
using System.ComponentModel.DataAnnotations;

namespace UniversalQuery.Entities.RequestForAssignmentOfPension
{
    public enum ClaimMethodTypeEnum
    {
        [Display(Description = "Заявление о назначении пенсии", Name = "000008")]
        RequestForAssignmentOfPension = 0
    }
}
