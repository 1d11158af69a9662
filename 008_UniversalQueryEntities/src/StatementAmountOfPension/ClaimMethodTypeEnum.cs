/*
 * Lists one statement kind with value 4 and a Display Name code string.
 */
using System.ComponentModel.DataAnnotations;

namespace UniversalQuery.Entities.StatementAmountOfPension
{
    public enum ClaimMethodTypeEnum
    {
        [Display(Description = "Заявление о выдаче справки о размере пенсии (иных выплат)", Name = "000004")]
        StatementAmountOfPension = 4
    }
}
