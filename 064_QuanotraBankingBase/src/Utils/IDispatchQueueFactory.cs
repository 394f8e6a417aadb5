namespace Quanotra.Banking.Base.Utils
{
    public interface IDispatchQueueFactory
    {
        IDispatchQueue<T> Create<T>();
    }
}
