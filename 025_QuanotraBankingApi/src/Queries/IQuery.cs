/*
 * Describes a query for IService.SendQuery; IQueryAbort carries the same QueryId and Issuer pair,
 * which IService.AbortQuery takes to cancel it.
 */
using System;

namespace Quanotra.Banking.Api.Queries
{
    public interface IQuery
    {
        IQuery AsReattached();
        bool IsContinuous();
        Guid QueryId { get; }
        string Issuer { get; }
        IContext Context { get; set; }
        string ResultUrl { get; }
        string DataPath { get; }
        QueryType Type { get; }
        bool? Reattached { get; }
    }
}
