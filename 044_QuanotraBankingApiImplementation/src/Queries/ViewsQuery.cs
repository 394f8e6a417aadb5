/*
 * Query for rows of a table view with paging, sorting, filtering and an optional count; with
 * Changes set it becomes continuous. AsReattached rebuilds it with every field, sharing the same
 * Filtering instance, and Reattached set to true.
 */
using Quanotra.Banking.Api.Queries;
using Quanotra.Banking.Base.Extensions;
using System;

namespace Quanotra.Banking.Api.Implementation.Queries
{
	internal class ViewsQuery : Query
	{
		public ViewsQuery(
			Guid queryId,
			string issuer, IContext context, string resultUrl, string dataPath,
			string table,
			bool? count, int? page, int? itemsPerPage,
			string sortKey, SortDir? sortDir,
			QueryFiltering filtering,
			bool? changes,
			bool? includeInitials,
			bool? reattached)
			: base(queryId, issuer, context, resultUrl, dataPath, QueryType.Views, reattached)
		{
			Table = table;
			Count = count;
			Page = page;
			ItemsPerPage = itemsPerPage;
			SortKey = sortKey;
			SortDir = sortDir;
			Filtering = filtering;

			Changes = changes;
			IncludeInitials = includeInitials;
		}

		public override IQuery AsReattached()
		{
			return new ViewsQuery(QueryId, Issuer, Context, ResultUrl, DataPath, Table, Count, Page, ItemsPerPage, SortKey, SortDir, Filtering, Changes, IncludeInitials, true);
		}

        /// <summary>
        /// When true, QueryProxy sends a QueryAborted result if the stream ends without one.
        /// </summary>
        public override bool IsContinuous()
        {
			return Changes.ToValue();
        }

        public string Table { get; }
		public bool? Count { get; }
		public int? Page { get; }
		public int? ItemsPerPage { get; }
		public string SortKey { get; }
		public SortDir? SortDir { get; }
		public QueryFiltering Filtering { get; }

		public bool? Changes { get; }
		public bool? IncludeInitials { get; }
	}
}
