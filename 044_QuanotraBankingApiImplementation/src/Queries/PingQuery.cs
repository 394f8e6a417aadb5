/*
 * Ping query with no fields beyond the base query; it reports itself as continuous, and
 * AsReattached returns a copy with Reattached set to true.
 */
using Quanotra.Banking.Api.Queries;
using System;

namespace Quanotra.Banking.Api.Implementation.Queries
{
	internal class PingQuery : Query
	{
		public PingQuery(Guid queryId, string issuer, IContext context, string resultUrl, string dataPath, bool? reattached)
			: base(queryId, issuer, context, resultUrl, dataPath, QueryType.Ping, reattached)
		{
		}

		public override IQuery AsReattached()
		{
			return new PingQuery(QueryId, Issuer, Context, ResultUrl, DataPath, true);
		}

		public override bool IsContinuous()
		{
			return true;
		}
	}
}
