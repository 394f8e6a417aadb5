/*
 * Turns an action into an IDisposable that runs the action on the first Dispose call only.
 */
using System;
using System.Threading;

namespace Quanotra.Net.Utilities
{
    public static class Disposable
    {
        public static IDisposable Create(Action onDispose)
        {
            return new ActionDisposable(onDispose);
        }

        private sealed class ActionDisposable : IDisposable
        {
            public ActionDisposable(Action onDispose)
            {
                this.onDispose = onDispose ?? throw new ArgumentNullException(nameof(onDispose));
            }

            public void Dispose()
            {
                // Swapping the field to null atomically means concurrent or repeated Dispose calls
                // run the action at most once; later calls see null and do nothing.
                Interlocked.Exchange(ref this.onDispose, null)?.Invoke();
            }

            private volatile Action? onDispose;
        }
    }
}
