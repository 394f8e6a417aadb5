namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Generic interface for all the addressees of salary declarations.
	/// </summary>
	public interface IReceiver : IDomain, ISdModel
	{
		/// <summary>
		/// The id that Addressees lookups compare, strictly or loosely.
		/// </summary>
		ReceiverId ReceiverId
		{
			get;
		}
	}
}
