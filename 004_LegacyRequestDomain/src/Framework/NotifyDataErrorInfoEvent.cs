/*
 * Internal handler type that returns a string from a sender and NotifyDataErrorInfoEventArgs.
 */
namespace Legacy.Request.Domain.Framework
{
    internal delegate string NotifyDataErrorInfoEventHandler(object sender, NotifyDataErrorInfoEventArgs e);
}
