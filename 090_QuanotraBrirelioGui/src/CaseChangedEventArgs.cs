/*
 * Copies a case's state into an immutable event argument at the moment a property change is
 * raised. A handler that runs later, after the case may have changed again, still reads the values
 * as they stood then. One-way and two-way cases add their own fields, and the others keep their
 * default values.
 */
using System;
using System.ComponentModel;
using System.IO;
using Quanotra.Brirelio.Engine.Case;
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Gui
{
	/// <summary>
	/// The name of the case property that changed, with the case's state read when the change was
	/// reported, so that a handler running later on the UI thread sees that state.
	/// </summary>
	public class CaseChangedEventArgs : PropertyChangedEventArgs
	{
		/// <summary>
		/// Every value is read here, on the thread that raises the change, and the validity checks
		/// are also called here.
		/// </summary>
		public CaseChangedEventArgs(AbstractCase useCase, string propertyName)
			: base (propertyName)
		{
			this.CurrentState = useCase.CurrentState;
			this.IsError = useCase.IsError;
			this.IsSubstituted = useCase.IsSubstituted;
			this.EndTime = useCase.EndTime;
			this.UploadRequest = useCase.UploadRequest;
			this.IsStateValidForDataRelease = useCase.IsStateValidForDataRelease ();

			// For a case that is not one-way, both upload-status properties stay null.
			var oneWayCase = useCase as AbstractOneWayCase;
			if (oneWayCase != null)
			{
				this.UploadStatusResponse = oneWayCase.UploadStatusResponse;
				this.UploadStatusResponseSoapFile = oneWayCase.UploadStatusResponseSoapFile;
			}

			// For a case that is not two-way, the download and integration flags stay false.
			var twoWayCase = useCase as AbstractTwoWayCase;
			if (twoWayCase != null)
			{
				this.IsStateValidForDownload = twoWayCase.IsStateValidForDownload ();
				this.IsStateValidForIntegration = twoWayCase.IsStateValidForIntegration ();
				this.IsStateValidForReintegration = twoWayCase.IsStateValidForReintegration ();
			}
		}

		public CaseState CurrentState { get; }
		public bool IsError { get; }
		public bool IsSubstituted { get; }
		public DateTime? EndTime { get; }
		public UploadRequest UploadRequest { get; }
		public UploadStatusResponse UploadStatusResponse { get; }
		public FileInfo UploadStatusResponseSoapFile { get; }
		public bool IsStateValidForDataRelease { get; }
		public bool IsStateValidForDownload { get; }
		public bool IsStateValidForIntegration { get; }
		public bool IsStateValidForReintegration { get; }
	}
}
