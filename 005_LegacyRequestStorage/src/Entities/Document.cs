namespace Legacy.Request.Storage.Entities
{
    /// <summary>
    /// Документ, удостоверяющий личность
    /// </summary>
    public class Document : ReferenceEntity
    {
        public const string PassportCode = "21";
    }
}
