namespace Quanotra.Banking.Base.Utils
{
    public interface IDispatchQueueFactory
    {
        /// <summary>A live queue gives each subscriber every item fed after it subscribed; with none, items are dropped.</summary>
        IDispatchQueue<T> Create<T>(bool live = false);
    }
}
