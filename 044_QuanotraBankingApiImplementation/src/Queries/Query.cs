using Quanotra.Banking.Api.Queries;
using System;

namespace Quanotra.Banking.Api.Implementation.Queries
{
    internal abstract class Query : IQuery
    {
        public Query(Guid queryId, string issuer, IContext context, string resultUrl, string dataPath, QueryType type, bool? reattached)
        {
            QueryId     = queryId;
            Issuer      = issuer;
            Context = context;
            ResultUrl   = resultUrl;
            DataPath    = dataPath;
            Type        = type;
            Reattached  = reattached;
        }

        public abstract IQuery AsReattached();

        public abstract bool IsContinuous();

        public Guid QueryId { get; }

        /// <summary>
        /// Gets the issuer name.
        /// </summary>
        /// <value>The issuer name.</value>
        public string Issuer { get; }

        /// <summary>
        /// Context is the only settable member, so it can be replaced after construction while
        /// everything else stays fixed.
        /// </summary>
        public IContext Context { get; set; }

        public string ResultUrl { get; }

        /// <summary>
        /// Gets the fetch data path.
        /// <para>The fetch data path can include the following substitutions:</para>
        /// <list type="table">
        ///     <listheader>
        ///         <term>Name</term>
        ///         <description>Substition</description>
        ///     </listheader>
        ///     <item>
        ///         <term>@BankIid@</term>
        ///         <description>Replaced by the IID of the bank data record selected by the calling process.</description>
        ///     </item>
        ///     <item>
        ///         <term>@FinIid@</term>
        ///         <description>Replaced by the IID of the financial data record selected by the calling process.</description>
        ///     </item>
        /// </list>
        /// </summary>
        /// <value>The fetch data path.</value>
        public string DataPath { get; }

        /// <summary>
        /// Gets the type of the query (either interval or continuous).
        /// </summary>
        /// <value>The query type.</value>
        public QueryType Type { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is a reattached query.
        /// This is not serialized and is only used to indicate the method by which
        /// to expect the result data (single vs. multiple).
        /// </summary>
        /// <value><c>true</c> if this instance is reattached; otherwise, <c>false</c>.</value>
        public bool? Reattached { get; }
    }
}
