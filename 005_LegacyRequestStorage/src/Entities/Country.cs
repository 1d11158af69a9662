namespace Legacy.Request.Storage.Entities
{
    /// <summary>
    /// Страна
    /// </summary>
    public class Country : ReferenceEntity
    {
        public const string RussianFederationCode = "RU";

        /// <summary>
        /// Любая другая страна: ее название вводится вручную.
        /// </summary>
        public const string AnyCode = "XX";

        public static readonly Country Other = new Country { Code = AnyCode, Name = "Другая страна" };

        public static readonly Country Empty = new Country { Code = string.Empty, Name = string.Empty };
    }
}
