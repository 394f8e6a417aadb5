namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Specifies the API of an object providing information about a receiver (the actual instance of
	/// a receiver).
	/// </summary>
	public interface IReceiverInfo : IReceiver
	{
		INotifications Comment
		{
			get;
		}

		/// <summary>
		/// Plain text, alongside the structured Comment notifications.
		/// </summary>
		string Comments
		{
			get;
		}

		string InstanceName
		{
			get;
		}
	}
}
