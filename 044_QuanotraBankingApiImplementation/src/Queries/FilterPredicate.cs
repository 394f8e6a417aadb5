namespace Quanotra.Banking.Api.Implementation.Queries
{
	/// <summary>
	/// How a filter compares a field with its value(s).
	/// </summary>
	internal enum FilterPredicate
	{
		Contains,
		Equal,
		Different,
		Greater,
		GreaterOrEqual,
		Less,
		LessOrEqual,
		Between,
	}
}
