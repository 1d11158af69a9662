/*
 * A reference row for the kind of pension granted. It names six codes as three-digit strings, and
 * Empty stands for no kind chosen, with a blank code and a caption shown to the user.
 */
namespace Legacy.Request.Storage.Entities
{
    /// <summary>
    /// Вид назначаемой пенсии
    /// </summary>
    public class PensionGranting : ReferenceEntity
    {
        /// <summary>
        /// Codes are compared as strings, so the leading zeros matter: "2" does not equal "002".
        /// </summary>
        public const string Retirement_Pension_Code = "002";
        public const string Disability_Pension_Code = "003";
        public const string Survivor_Pension_Code = "004";
        public const string Social_Invalidity_Pension_Code = "005";
        public const string Social_Pension_Survivor_Pension_Code = "006";
        public const string Social_Pension_For_Old_Age_Code = "007";

        /// <summary>
        /// Вид пенсии не выбран.
        /// </summary>
        public static readonly PensionGranting Empty = new PensionGranting { Code = string.Empty, Name = "<Не выбран>" };
    }
}
