namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Defines the general API of a reference to a receiver.
	/// </summary>
	public interface IReceiverReference : IReceiver
	{
		/// <summary>
		/// The only settable member of the reference contract.
		/// </summary>
		bool ProcessByDistributor
		{
			get;
			set;
		}

		string InstanceName
		{
			get;
		}

		bool IsTwoWayCase
		{
			get;
		}
	}
}
