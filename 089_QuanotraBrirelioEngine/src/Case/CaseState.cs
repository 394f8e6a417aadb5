using Quanotra.ComponentModel;

namespace Quanotra.Brirelio.Engine.Case
{
	/// <summary>
	/// States of a transmission case, in order.
	/// </summary>
	public enum CaseState
	{
		InitialState,
		EivFileGenerated,
		DataSent,
		DataProcessing,
		/// <summary>
		/// Extra tag mapping for DataUploaded; the meaning of its text is defined by RTag.
		/// </summary>
		[RTag ("-1:UploadJobFinished; DataUploaded")]
		DataUploaded,
		DataReleased,
		DataDownloaded,
		DataIntegrated,
		FinalState,
		/// <summary>
		/// The distributor could not be reached; no case sets it yet, background execution
		/// counts it.
		/// </summary>
		EposServerConnectionError,
	}
}
