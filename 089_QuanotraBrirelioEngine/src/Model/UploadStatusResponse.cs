/*
 * Base for upload status replies: it reads the plausibility state and the JobFinished flag. From
 * the job states it derives which receivers carry completion login data, and whether the job is
 * pending or has fully succeeded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quanotra.Alririo;

namespace Quanotra.Brirelio.Engine.Model
{
	public abstract class UploadStatusResponse : ServiceResponse
	{
		public UploadStatusResponse(XDocument document)
			: base (document)
		{
		}
		
		public UploadStatusResponse(XDocument document, BrirelioVersion version)
			: base (document, version)
		{
		}
		
		
		//	PlausibilityState? PlausibilityState
		public PlausibilityState PlausibilityState
		{
			get
			{
				var element = this.Element (SdcTag.PlausibilityState);
				return element == null ? null : new PlausibilityState (element, this.Version);
			}
		}
		
		//	JobFinished
		public bool JobFinished
		{
			get
			{
				// The bool conversion throws when JobFinished is absent, so this element is
				// required.
				return (bool) this.Element (SdcTag.JobFinished);
			}
		}
		
		public IEnumerable<IReceiverState> StatesToComplete
		{
			get
			{
				var states = this.PlausibilityState.Plausible.JobState;
				return states.Where (state => state.HasCompletionLoginInformation);
			}
		}
		
		//	new CompletionLoginInfos
		public IEnumerable<ICompletionLoginInformation> CompletionLoginInfos
		{
			get
			{
				var states = this.PlausibilityState.Plausible.JobState;
				var statuses = states.Select (state => state.Status);
				// Only statuses that implement ICompletionLoginInformation are kept, and among
				// those only the ones with a Completion.
				var completions = statuses.OfType<ICompletionLoginInformation>();
				return completions.Where (info => info.Completion != null);
			}
		}
		
		//	new ValidateJobPending()
		public bool ValidateJobPending()
		{
			var state = this.PlausibilityState;
			
			// No plausibility state yet, or validity and plausibility checking still running,
			// means the job counts as pending, whatever the receiver states say.
			if (state == null || state.ValidityPlausibilityChecking)
			{
				return true;
			}
			
			// Otherwise the job is pending if at least one receiver state is still pending.
			return state.Plausible.JobState.Any (s => s.Status.Pending());
		}
		
		//	new ValidateJobFinished()
		public bool ValidateJobFinished()
		{
			var state = this.PlausibilityState;
			
			// Checking still in progress contradicts a finished job, so it is reported as an
			// exception rather than as false.
			if (state.ValidityPlausibilityChecking)
			{
				throw new System.InvalidOperationException ("Invalid ValidityPlausibilityChecking state when JobFinished is true");
			}
			
			// All on an empty job state returns true, so a job without receiver states counts as
			// succeeded.
			return state.Plausible.JobState.All (s => s.Status.Success());
		}
	}
}
