namespace UniversalQuery.LocalData.Entities
{
    /// <summary>
    /// Именованный объект.
    /// </summary>
    public interface INamed : IEntity
    {
        /// <summary>
        /// Получает имя.
        /// </summary>
        string Name { get; }
    }
}
