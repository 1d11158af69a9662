namespace UniversalQuery.LocalData.Entities.Address
{
    /// <summary>
    /// Способ наименования объектов.
    /// </summary>
    public enum KLADRWithReduction
    {
        /// <summary>
        /// Только наименование объекта.
        /// </summary>
        OnlyName = 1,

        /// <summary>
        /// Краткий вариант наименования объекта.
        /// </summary>
        WithShortName = 2,

        /// <summary>
        /// Полное наименование.
        /// </summary>
        WithFullReduction = 3
    }
}
