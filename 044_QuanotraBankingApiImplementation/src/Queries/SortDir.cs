namespace Quanotra.Banking.Api.Implementation.Queries
{
	/// <summary>
	/// The direction a views query sorts its key in.
	/// </summary>
	internal enum SortDir
	{
		Asc,
		Desc,
	}
}
