using System;
using System.Reactive.Linq;
using System.Threading.Channels;
using System.Threading.Tasks;
using Quanotra.Banking.Base.Utils;

namespace Quanotra.Banking.Base.Implementation.Utils
{
    /// <summary>
    /// Unbounded queue; each subscriber of Get reads items one at a time, in feed order, off the
    /// feeding thread. Dispose lets the subscribers drain what is queued, then completes them.
    /// </summary>
    internal sealed class DispatchQueue<T> : IDispatchQueue<T>
    {
        private readonly Channel<T> Items = Channel.CreateUnbounded<T>();

        public Task Feed(T item)
        {
            return Items.Writer.WriteAsync(item).AsTask();
        }

        public IObservable<T> Get()
        {
            return Observable.Create<T>(async (observer, token) =>
            {
                await foreach (var item in Items.Reader.ReadAllAsync(token))
                {
                    observer.OnNext(item);
                }
                observer.OnCompleted();
            });
        }

        public void Dispose()
        {
            Items.Writer.TryComplete();
        }
    }

    internal sealed class DispatchQueueFactory : IDispatchQueueFactory
    {
        public IDispatchQueue<T> Create<T>()
        {
            return new DispatchQueue<T>();
        }
    }
}
