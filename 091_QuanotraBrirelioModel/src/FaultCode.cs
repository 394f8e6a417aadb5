namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Lists the codes describing faults after a salary declaration.
	/// </summary>
	public enum FaultCode
	{
		// See 9.1.8 in Anhang C im Brirelio Dokument

		/// <summary>
		/// The sender is not allowed to send the salary declaration. Either the authentication failed or the sender
		/// does not exist.
		/// </summary>
		NotAccepted,

		/// <summary>
		/// The validity XSD checks succeeded, but one or more plausiblity checks failed. A
		/// <seealso cref="Plausibility">plausibility status</seealso> was returned with the response. Note that the response might
		/// by either asynchronous (delayed) or synchronous (error).
		/// </summary>
		NotPlausible,

		/// <summary>
		/// One or more of the XSD checks failed.
		/// </summary>
		NotValid,
	}
}
