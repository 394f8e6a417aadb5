using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Channels;
using System.Threading.Tasks;
using Quanotra.Banking.Base.Utils;

namespace Quanotra.Banking.Base.Implementation.Utils
{
    /// <summary>
    /// Unbounded queue; each subscriber of Get reads items one at a time, in feed order, off the
    /// feeding thread. Dispose lets the subscribers drain what is queued, then completes them.
    /// A live queue hands each item to every subscriber of the moment and drops it when there is none.
    /// </summary>
    internal sealed class DispatchQueue<T> : IDispatchQueue<T>
    {
        private readonly Channel<T> Items = Channel.CreateUnbounded<T>();
        private readonly Subject<T> Live;

        public DispatchQueue(bool live)
        {
            Live = live ? new Subject<T>() : null;
        }

        public Task Feed(T item)
        {
            if (Live != null)
            {
                Live.OnNext(item);
                return Task.CompletedTask;
            }
            return Items.Writer.WriteAsync(item).AsTask();
        }

        public IObservable<T> Get()
        {
            if (Live != null)
            {
                return Live.ObserveOn(TaskPoolScheduler.Default);
            }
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
            Live?.OnCompleted();
        }
    }

    internal sealed class DispatchQueueFactory : IDispatchQueueFactory
    {
        public IDispatchQueue<T> Create<T>(bool live = false)
        {
            return new DispatchQueue<T>(live);
        }
    }
}
