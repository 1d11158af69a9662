/*
 * Lists one statement kind with value 2 and a Display Name code string.
 */
using System.ComponentModel.DataAnnotations;

namespace UniversalQuery.Entities.StatementOfChangesInAccountNumber
{
    public enum ClaimMethodTypeEnum
    {
        [Display(Description = "Заявление об изменение номера счета в кредитной организации", Name = "000002")]
        StatementOfChangesInAccountNumber = 2
    }
}
