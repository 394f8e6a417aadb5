using System;
using System.Threading.Tasks;

namespace Quanotra.Banking.Base.Utils
{
    /// <summary>
    /// Queue whose items are handed one at a time, in feed order, to a subscriber of Get; items
    /// fed before any subscription wait in the queue (a live queue drops them). Dispose completes the subscribers.
    /// </summary>
    public interface IDispatchQueue<T> : IDisposable
    {
        Task Feed(T item);
        IObservable<T> Get();
    }
}
