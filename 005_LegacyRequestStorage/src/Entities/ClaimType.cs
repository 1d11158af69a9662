namespace Legacy.Request.Storage.Entities
{
    /// <summary>
    /// Кто подает заявление: сам заявитель или его представитель
    /// </summary>
    public class ClaimType : ReferenceEntity
    {
        public const string Self = "Сам";

        public const string NotSelf = "Представитель";
    }
}
