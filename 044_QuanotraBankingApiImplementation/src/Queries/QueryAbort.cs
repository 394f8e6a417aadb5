using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Base.Config;
using System;

namespace Quanotra.Banking.Api.Implementation.Queries
{
    internal class QueryAbort : IQueryAbort
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryAbort"/> class.
        /// </summary>
        /// <param name="queryId">The query identification.</param>
        /// <param name="issuer">The issuer name.</param>
        /// <param name="context">The optional context.</param>
        public QueryAbort(Guid queryId, string issuer, IContext context)
        {
            QueryId   = queryId;
            Issuer    = issuer;
            Context = context;

        }

        public  IQueryAbort WithInstanceId(Guid instanceId)
        {
            // When there is no context, a new one is created that holds only the instance id, with
            // the redirection flag left null.
            return new QueryAbort(QueryId, Issuer, Context?.WithInstanceId(instanceId) ?? new Context(instanceId, null));
        }

        public  IQueryAbort WithRedirection(bool redirected)
        {
            // When there is no context, a new one is created that holds only the redirection flag,
            // with the instance id left null.
            return new QueryAbort(QueryId, Issuer, Context?.WithRedirection(redirected) ?? new Context(null, redirected));
        }

        /// <summary>
        /// Gets the query identification
        /// </summary>
        /// <value>The query identification.</value>
        public Guid QueryId { get; }

        /// <summary>
        /// Gets the issuer name
        /// </summary>
        /// <value>The issuer name.</value>
        public string Issuer { get; }

        /// <summary>
        /// Gets the optional context
        /// </summary>
        /// <value>The optional context.</value>
        public IContext Context { get; }

    }
}
