/*
 * Wraps an async callback as an IAsyncDisposable that runs it at most once. Interlocked.Exchange
 * clears the stored callback atomically, so any repeated or concurrent DisposeAsync call gets an
 * already completed ValueTask.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Net.Utilities
{
    public static class AsyncDisposable
    {
        public static IAsyncDisposable Create(Func<ValueTask> onDispose)
        {
            return new AsyncScope(onDispose);
        }

        private sealed class AsyncScope : IAsyncDisposable
        {
            public AsyncScope(Func<ValueTask> onDispose)
            {
                this.onDispose = onDispose ?? throw new ArgumentNullException(nameof(onDispose));
            }

            public ValueTask DisposeAsync()
            {
                return Interlocked.Exchange(ref this.onDispose, null)?.Invoke() ?? ValueTask.CompletedTask;
            }

            private Func<ValueTask>? onDispose;
        }
    }
}
