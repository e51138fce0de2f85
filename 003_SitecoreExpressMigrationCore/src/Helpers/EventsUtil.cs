/*
 * Raises asynchronous events by calling the subscribers one at a time, in invocation-list order,
 * and awaiting each one before the next starts.
 */
using System;
using System.Threading.Tasks;

using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Helpers
{
    public static class EventsUtil
    {
        public static async Task RaiseEventAsync(AsyncEventHandler handler, object sender)
        {
            // An event with no subscribers is a null delegate, so raising it completes with
            // nothing to do.
            if (handler == null)
            {
                return;
            }

            var subscribers = handler.GetInvocationList();

            foreach (var subscriber in subscribers)
            {
                var asyncSubscriber = (AsyncEventHandler)subscriber;
                // If a subscriber throws, the exception leaves this method and the subscribers
                // after it are not called.
                await asyncSubscriber(sender, EventArgs.Empty);
            }
        }

        public static async Task RaiseEventAsync<T>(AsyncEventHandler<T> handler, object sender, T args)
        {
            if (handler == null)
            {
                return;
            }

            var subscribers = handler.GetInvocationList();

            foreach (var subscriber in subscribers)
            {
                var asyncSubscriber = (AsyncEventHandler<T>)subscriber;
                await asyncSubscriber(sender, args);
            }
        }
    }
}
