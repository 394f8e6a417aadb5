/*
 * Query for settings, narrowed by Field; it is continuous only when Changes is true, and
 * AsReattached copies every field with Reattached set to true.
 */
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Base.Extensions;
using System;

namespace Quanotra.Banking.Api.Implementation.Queries
{
	internal class SettingsQuery : Query
	{
		public SettingsQuery(
			Guid queryId,
			string issuer, IContext context, string resultUrl, string dataPath,
			string field, bool? changes,
			bool? includeInitials,
			bool? reattached)
			: base(queryId, issuer, context, resultUrl, dataPath, QueryType.Settings, reattached)
		{
			Field = field;

			Changes = changes;
			IncludeInitials = includeInitials;
		}

		public override IQuery AsReattached()
		{
			return new SettingsQuery(QueryId, Issuer, Context, ResultUrl, DataPath, Field, Changes, IncludeInitials, true);
		}

		/// <summary>
		/// When true, QueryProxy sends a QueryAborted result if the stream ends without one.
		/// </summary>
		public override bool IsContinuous()
		{
			return Changes.ToValue();
		}

		public string Field { get; }

		public bool? Changes { get; }
		public bool? IncludeInitials { get; }
	}
}
