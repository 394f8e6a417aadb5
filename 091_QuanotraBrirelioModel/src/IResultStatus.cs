namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Specifies the API of results which correspond to status information about results.
	/// </summary>
	public interface IResultStatus : IStatus
	{
		/// <summary>
		/// Identifies which addressee the result status belongs to.
		/// </summary>
		AddresseeContext AddresseeContext
		{
			get;
		}
	}
}
