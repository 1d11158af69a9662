namespace Legacy.Request.Storage.Entities
{
    /// <summary>
    /// Гражданство
    /// </summary>
    public class Citizenship : ReferenceEntity
    {
        public const string RussianFederationCode = "RUS";

        public const string RussianFederationName = "Российская Федерация";

        /// <summary>
        /// Второе гражданство не выбрано.
        /// </summary>
        public static readonly Citizenship None = new Citizenship { Code = string.Empty, Name = "<Нет>" };
    }
}
