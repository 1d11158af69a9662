using UniversalQuery.LocalData.Entities;

namespace Legacy.Request.Storage.Entities
{
    /// <summary>
    /// Строка справочника: код и наименование
    /// </summary>
    public abstract class ReferenceEntity : INamed
    {
        public string Code { get; set; }

        /// <summary>
        /// Never null: lookups compare names with Equals.
        /// </summary>
        public string Name { get; set; } = string.Empty;

        public override string ToString()
        {
            return Name;
        }
    }
}
