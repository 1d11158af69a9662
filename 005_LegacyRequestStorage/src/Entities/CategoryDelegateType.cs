/*
 * A reference-table row for a representative category, with one named code constant.
 */
namespace Legacy.Request.Storage.Entities
{
    /// <summary>
    /// Категория представителя
    /// </summary>
    public class CategoryDelegateType : ReferenceEntity
    {
        public const string OrganizationCode = "2";
    }
}
