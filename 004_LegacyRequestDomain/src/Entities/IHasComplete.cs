/*
 * Contract exposing a read-only flag that says whether an entity is complete.
 */
namespace Legacy.Request.Domain.Entities
{
    public interface IHasComplete
    {
        bool IsComplete { get; }
    }
}
