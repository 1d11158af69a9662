namespace UniversalQuery.LocalData.Entities
{
    /// <summary>
    /// Сущность локальных данных.
    /// </summary>
    public interface IEntity
    {
    }
}
