namespace UniversalQuery.Framework
{
    /// <summary>
    /// Шаблоны проверки полей ввода
    /// </summary>
    public static class RegexPattern
    {
        /// <summary>
        /// СНИЛС: ХХХ-ХХХ-ХХХ YY
        /// </summary>
        public const string SnilsNumbersPattern = @"^\d{3}-\d{3}-\d{3} \d{2}$";

        /// <summary>
        /// Телефон: Х (ХХХ) ХХХ-ХХ-ХХ
        /// </summary>
        public const string PhoneNumbersPattern = @"^\d \(\d{3}\) \d{3}-\d{2}-\d{2}$";

        /// <summary>
        /// Адрес электронной почты: WWW(W)@WWW(W).WW(W)
        /// </summary>
        public const string EMailAddressPattern = @"^[\w.\-]+@[\w\-]+(\.[\w\-]+)*\.\w{2,}$";

        /// <summary>
        /// Почтовый индекс: шесть цифр
        /// </summary>
        public const string PostcodePattern = @"^\d{6}$";

        /// <summary>
        /// Регистрационный номер: ХХХ-ХХХ-ХХХХХХ
        /// </summary>
        public const string RegistrationNoPattern = @"^\d{3}-\d{3}-\d{6}$";

        /// <summary>
        /// Банковский счет: 20 цифр
        /// </summary>
        public const string BankAccountPattern = @"^\d{20}$";

        /// <summary>
        /// БИК: 9 цифр
        /// </summary>
        public const string BIKPattern = @"^\d{9}$";

        /// <summary>
        /// ИНН организации: 10 цифр
        /// </summary>
        public const string INNPattern = @"^\d{10}$";

        /// <summary>
        /// КПП: 9 знаков
        /// </summary>
        public const string KPPPattern = @"^\d{4}[\dA-Z]{2}\d{3}$";

        /// <summary>
        /// ОКПО организации: 8 цифр
        /// </summary>
        public const string OKPOPattern = @"^\d{8}$";

        /// <summary>
        /// Одно или несколько слов на русском языке, цифры и знаки . , - / № ( ) "
        /// </summary>
        public const string ManyWordOnRusPattern = @"^[А-Яа-яЁё\d\s.,\-/№()""]*[А-Яа-яЁё\d][А-Яа-яЁё\d\s.,\-/№()""]*$";

        /// <summary>
        /// Одно или несколько слов на любом языке, цифры и те же знаки
        /// </summary>
        public const string ManyWordPattern = @"^[\w\s.,\-/№()""]*\w[\w\s.,\-/№()""]*$";
    }
}
