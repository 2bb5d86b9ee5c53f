/*
 * Posts an action to a synchronization context after a delay through a self-disposing one-shot
 * timer.
 */
using System;
using System.Threading;

namespace FenvaRen
{
    public static class SyncContextExtensions
    {
        public static void Post(
            this SynchronizationContext context,
            TimeSpan delay,
            Action action)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                context.Post(
                    ignore2 =>
                    {
                        action();
                    }, null);
            },
            null,
            TimeSpan.FromMilliseconds(-1),
            TimeSpan.FromMilliseconds(-1));
            // Starting only after construction means even a zero delay cannot run the callback
            // before timer is assigned.
            timer.Change(delay, TimeSpan.FromMilliseconds(-1));
        }
    }
}
