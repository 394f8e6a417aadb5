namespace Quanotra.Utility.Ioc
{
    /// <summary>
    /// Hands out the service registered for a type.
    /// </summary>
    public interface IResolver
    {
        T Resolve<T>();
    }
}
