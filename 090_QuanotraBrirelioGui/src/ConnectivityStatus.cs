using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Gui
{
	/// <summary>
	/// The status of the connectivity.
	/// </summary>
	public enum ConnectivityStatus
	{
		/// <summary>
		/// Everything fine.
		/// </summary>
		Online,

		/// <summary>
		/// Something is offline.
		/// </summary>
		Offline,

		/// <summary>
		/// Cancel a try to go online.
		/// </summary>
		Canceled
	}
}
