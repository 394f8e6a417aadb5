/*
 * Immutable filter condition: a field name, two values and an optional predicate, grouped by
 * QueryFiltering.
 */
namespace Quanotra.Banking.Api.Implementation.Queries
{
	internal class Filter
	{
		public Filter(string field, object value, object value2, FilterPredicate? predicate)
		{
			Field = field;
			Value = value;
			Value2 = value2;
			Predicate = predicate;
		}

		public string Field { get; }
		public object Value { get; }
		public object Value2 { get; }
		public FilterPredicate? Predicate { get; }
	}
}
