/*
 * Collects cleanup work and runs it in reverse order of registration when disposed asynchronously.
 * The work can be a synchronous disposable, an asynchronous disposable or an asynchronous
 * callback. Each registration is wrapped in a small struct holding one of these forms and pushed
 * under a lock. DisposeAsync then pops and awaits the entries one at a time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quanotra.Net.Utilities
{
    public sealed class DisposableStack : IDisposableStack, IAsyncDisposable
    {
        public DisposableStack()
        {
            disposables = new Stack<Disposable>();
        }

        /// <inheritdoc />
        public void Push(IDisposable disposable)
        {
            // Null arguments are ignored rather than rejected, so optional resources can be pushed
            // without a null check.
            if (disposable != null)
            {
                Push(new Disposable(disposable));
            }
        }

        /// <inheritdoc />
        public void Push(IAsyncDisposable disposable)
        {
            if (disposable != null)
            {
                Push(new Disposable(disposable));
            }
        }

        /// <inheritdoc />
        public void Push(Func<ValueTask> disposeAsync)
        {
            if (disposeAsync != null)
            {
                Push(new Disposable(disposeAsync));
            }
        }

        public async ValueTask DisposeAsync()
        {
            // Popping until the stack is empty gives last-in, first-out order: pushing A then B
            // disposes B before A, and each disposal finishes before the next starts.
            while (disposables.TryPop(out var disposable))
            {
                await disposable.DisposeAsync().ConfigureAwait(false);
            }
        }

        private void Push(Disposable disposable)
        {
            lock (disposables)
            {
                disposables.Push(disposable);
            }
        }

        private readonly Stack<Disposable> disposables;

        /// <summary>
        /// Each constructor sets exactly one of the three fields. DisposeAsync checks them in
        /// order, and a default instance does nothing.
        /// </summary>
        private readonly struct Disposable
        {
            public Disposable(IDisposable disposable)
            {
                syncDisposable = disposable;
                asyncDisposable = null;
                disposeAsync = null;
            }

            public Disposable(IAsyncDisposable disposable)
            {
                syncDisposable = null;
                asyncDisposable = disposable;
                disposeAsync = null;
            }

            public Disposable(Func<ValueTask> disposeAsync)
            {
                syncDisposable = null;
                asyncDisposable = null;
                this.disposeAsync = disposeAsync;
            }

            public ValueTask DisposeAsync()
            {
                if (syncDisposable != null)
                {
                    // Synchronous disposal completes here, and the default ValueTask returned
                    // below is already complete.
                    syncDisposable.Dispose();
                }
                else if (asyncDisposable != null)
                {
                    return asyncDisposable.DisposeAsync();
                }
                else if (disposeAsync != null)
                {
                    return disposeAsync();
                }

                return default;
            }

            private readonly IDisposable? syncDisposable;
            private readonly IAsyncDisposable? asyncDisposable;
            private readonly Func<ValueTask>? disposeAsync;
        }
    }
}
