/*
 * Contract exposing whether a value was entered manually, along with its string form.
 */
namespace Legacy.Request.Domain.Entities
{
    public interface INoneOrManually
    {
        bool IsManually { get; }
        /// <summary>
        /// Строковое значение
        /// </summary>
        string StringValue { get; }
    }
}
