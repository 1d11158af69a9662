namespace UniversalQuery.LocalData.Entities.Address
{
    /// <summary>
    /// КЛАДР документ.
    /// </summary>
    public interface IKLADREntity : INamed
    {
        /// <summary>
        /// Получает код записи.
        /// </summary>
        string Code { get; }
    }
}
