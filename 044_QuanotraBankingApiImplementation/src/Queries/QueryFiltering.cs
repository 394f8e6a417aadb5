/*
 * Immutable set of filters for a ViewsQuery, with an optional FilterAggregate.
 */
using System.Collections.Generic;

namespace Quanotra.Banking.Api.Implementation.Queries
{
	internal class QueryFiltering
	{
		public QueryFiltering(FilterAggregate? aggregate, IEnumerable<Filter> filters)
		{
			Aggregate = aggregate;
			Filters = filters;
		}

		public FilterAggregate? Aggregate { get; }
		public IEnumerable<Filter> Filters { get; }
	}
}
