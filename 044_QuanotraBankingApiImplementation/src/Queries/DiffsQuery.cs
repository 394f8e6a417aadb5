/*
 * Query for change diffs of a middleware, optionally starting from a 'c-e' sequence number; it is
 * always continuous, and AsReattached copies every field with Reattached set to true.
 */
using Quanotra.Banking.Api.Queries;
using System;
 
namespace Quanotra.Banking.Api.Implementation.Queries
{
	internal class DiffsQuery  : Query
	{
		public DiffsQuery(
			Guid queryId,
			string issuer, IContext context, string resultUrl, string dataPath,
			string middleware, string startSequenceNumber,
			bool? reattached)
			: base(queryId, issuer, context, resultUrl, dataPath, QueryType.Diffs, reattached)
		{
			Middleware = middleware;
			// Null or blank means persisted diffs are read from 0, 0.
			StartSequenceNumber = startSequenceNumber;
		}

		public override IQuery AsReattached()
		{
			return new DiffsQuery(QueryId, Issuer, Context, ResultUrl, DataPath, Middleware, StartSequenceNumber, true);
		}

		public override bool IsContinuous()
		{
			return true;
		}

		public string Middleware { get; }
		public string StartSequenceNumber { get; }
	}
}
