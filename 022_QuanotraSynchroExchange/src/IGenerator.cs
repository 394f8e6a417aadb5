/*
 * Defines one asynchronous Generate operation that takes no arguments and yields no value.
 */
namespace Quanotra.Synchro.Exchange
{
    public interface IGenerator
    {
        Task Generate();
    }
}
