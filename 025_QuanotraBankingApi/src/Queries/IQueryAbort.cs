/*
 * Names the query to cancel by QueryId and Issuer; unlike in IQuery, Context is read-only here.
 */
using System;

namespace Quanotra.Banking.Api.Queries
{
    public interface IQueryAbort
    {
        IQueryAbort WithInstanceId(Guid instanceId);
        IQueryAbort WithRedirection(bool redirected);
        Guid QueryId { get; }
        string Issuer { get; }
        IContext Context { get; }
    }
}
