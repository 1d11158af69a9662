namespace Legacy.Request.Domain.Entities
{
    /// <summary>
    /// Копия документа
    /// </summary>
    public class CopiesOfDocument
    {
    }
}
