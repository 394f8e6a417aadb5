namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// AcceptedWithWarning still counts as acceptance.
	/// </summary>
	public enum SuccessCode
	{
		/// <summary>
		/// The data was accepted.
		/// </summary>
		Accepted,

		/// <summary>
		/// The data was accepted, but there are still warnings.
		/// </summary>
		AcceptedWithWarning
	}
}
