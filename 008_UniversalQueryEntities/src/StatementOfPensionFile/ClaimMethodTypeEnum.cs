using System.ComponentModel.DataAnnotations;

namespace UniversalQuery.Entities.StatementOfPensionFile
{
    /// <summary>
    /// Способ направления заявления
    /// </summary>
    public enum ClaimMethodTypeEnum
    {
        /// <summary>
        ///000003 - Заявление о запросе выплатного (пенсионного) дела
        /// </summary>
        [Display(Name = "000003", Description = "Заявление о запросе выплатного (пенсионного) дела")]
        StatementOfPensionFile = 3
    }
}
