/*
 * Adds no members; its whole contract is IJsonSerializable over IQueryAbort.
 */
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Api.Queries
{
    public interface IQueryAbortFactory : IJsonSerializable<IQueryAbort>
    {
    }
}
