namespace Legacy.Request.Storage.Entities
{
    /// <summary>
    /// Число иждивенцев заявителя
    /// </summary>
    public class DependentFromClaimer : ReferenceEntity
    {
        public const string NoneCode = "0";
    }
}
