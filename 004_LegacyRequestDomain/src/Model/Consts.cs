using System;

namespace Legacy.Request.Domain.Model
{
  /// <summary>
  /// Константы 
  /// </summary>
  public static class Format
  {
    //Формат даты
    public static readonly string DateFormat = "dd.MM.yyyy";
  }


    /// <summary>
    /// All bounds are recomputed from DateTime.Today on every read, so they shift at local
    /// midnight.
    /// </summary>
    public static class Consts
  {
        // Минимальная дата для поля [ФИЗ.ЛИЦО: ДАТА РОЖД] 
        public static DateTime MinDate
        {
            // Birth dates may go back at most 150 years from today.
            get { return DateTime.Today.AddYears( -150 ); }
        }

        // Максимальная дата для полей 
        // [ФИЗ.ЛИЦО: ДАТА РОЖД], 
        // [ДОКУМЕНТ: ДАТА ВЫДАЧИ], 
        // [ЗАЯВЛЕНИЕ: ЗАБРАТЬ ДОК ДАТА]
        // [ДОМАШНИЙ АДРЕС: СНЯТ С РЕГИСТР]
        public static DateTime MaxDate
        {
            // Last minute of today, 23:59, so a value entered any time today passes while tomorrow
            // fails.
            get { return DateTime.Today.AddDays( 1 ).AddMinutes( -1 ); }
        }

        /// <summary>
        /// Минимальная дата создания документа
        /// </summary>
        public static DateTime MinCreationDate
        {
            get { return DateTime.Today.AddYears( -1 ); }
        }

        /// <summary>
        /// Максимальная дата создания документа
        /// </summary>
        public static DateTime MaxCreationDate
        {
            // Midnight that starts tomorrow; unlike MaxDate, no minute is taken off.
            get { return DateTime.Today.AddDays( 1 ); }
        }

        /// <summary>
        /// Минимальная дата ухода на пенсию
        /// </summary>
        public static DateTime MinRetirementDate
        {
            // Earliest retirement date is tomorrow at midnight, so today is excluded.
            get { return DateTime.Today.AddDays( 1 ); }
        }

        /// <summary>
        /// Максимальная дата ухода на пенсию
        /// </summary>
        public static DateTime MaxRetirementDate
        {
            get { return DateTime.Today.AddYears( 7 ); }
        }

        /// <summary>
        /// Формат наименования файла выгрузки данных
        /// </summary>
        public static readonly string FileNamePattern = "PFR-Pen-Dat-{0}-ORG-{1}-Reg-{2}-Rai-{3}-Snils-{4}";

        /// <summary>
        /// Регулярное выражение для анализа файла выгрузки данных
        /// </summary>
        public static readonly string FileNameRegexPattern = "^PFR-Pen-Dat-(?<dat>.+)-ORG-(?<org>.+)-Reg-(?<reg>.+)-Rai-(?<rai>.+)-Snils-(?<snils>.+)$";
  }
}
