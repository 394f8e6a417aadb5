/*
 * Contract for asynchronously producing a sequence of EcxInfo items, which EcsReader implements.
 */
using Quanotra.Synchro.Model;

namespace Quanotra.Synchro.Exchange
{
    public interface IReader
    {
        Task<IEnumerable<EcxInfo>> Read();
    }
}
