namespace UniversalQuery.LocalData.Entities
{
    /// <summary>
    /// Объект, обладающий кодом.
    /// </summary>
    public interface ICoded : IEntity
    {
        /// <summary>
        /// Получает код.
        /// </summary>
        string Code { get; }
    }
}
