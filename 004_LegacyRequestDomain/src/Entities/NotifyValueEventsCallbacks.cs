/*
 * Delegate types for the begin and end hooks that NotifyValueEvents calls after a settled change.
 */
namespace Legacy.Request.Domain.Entities
{
    public delegate bool NotifyValueEventsBeginCallback<in T>(T value, out object state);

    public delegate void NotifyValueEventsEndCallback(object state);
}
