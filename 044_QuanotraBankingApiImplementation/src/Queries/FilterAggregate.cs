namespace Quanotra.Banking.Api.Implementation.Queries
{
	/// <summary>
	/// How the filters of a views query combine.
	/// </summary>
	internal enum FilterAggregate
	{
		And,
		Or,
	}
}
