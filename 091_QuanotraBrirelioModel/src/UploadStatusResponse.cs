using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>UploadStatusResponse</c> class is the base class for the responses
	/// provided by all the 'life-cycle' services.
	/// </summary>
	public abstract class UploadStatusResponse : ServiceResponse
	{
		/// <summary>
		/// This constructor creates an instance by wrapping up the document element
		/// used as root element of the SOAP body part.
		/// </summary>
		/// <param name="document">The document element.</param>
		public UploadStatusResponse(XDocument document)
			: base(document)
		{
		}

		/// <summary>
		/// This constructor creates an instance by wrapping up the document element
		/// used as root element of the SOAP body part.
		/// </summary>
		/// <param name="document">The document element.</param>
		/// <param name="version">The version.</param>
		public UploadStatusResponse(XDocument document, BrirelioVersion version)
			: base(document, version)
		{
		}

		/// <summary>
		/// Gets the <c>PlausibilityState</c>.
		/// </summary>
		/// <value>The <c>PlausibilityState</c>.</value>
		public PlausibilityState PlausibilityState
		{
			get
			{
				// The element is optional, so a missing plausibility state yields null rather than
				// an empty object; ValidateJobFinished below dereferences it without checking.
				XElement e = this.Element (SdcTag.PlausibilityState);
				return e == null ? null : new PlausibilityState (e, this.Version);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the job is finished.
		/// </summary>
		/// <value><c>true</c> if the job is finished; otherwise, <c>false</c>.</value>
		public bool JobFinished
		{
			get
			{
				// The explicit conversion throws if the completion flag is absent, so a response
				// without it cannot be read as finished or unfinished.
				return (bool) this.Element (SdcTag.JobFinished);
			}
		}

		/// <summary>
		/// Gets the states to complete.
		/// </summary>
		/// <value>The states to complete.</value>
		public IEnumerable<IReceiverState> StatesToComplete
		{
			get
			{
				// Only receivers that carry completion login information are returned; receivers
				// needing no further completion step are left out.
				var ps = this.PlausibilityState;
				if (ps == null)
				{
					return Enumerable.Empty<IReceiverState> ();
				}
				return ps.Plausible.JobState.Where (state => state.HasCompletionLoginInformation);
			}
		}

		/// <summary>
		/// Gets the completion login infos.
		/// </summary>
		/// <value>The completion login infos.</value>
		public IEnumerable<ICompletionLoginInformation> CompletionLoginInfos
		{
			get
			{
				// Statuses that do not expose completion login information are dropped by type,
				// and those whose completion part is null are dropped as well.
				var ps = this.PlausibilityState;
				if (ps == null)
				{
					return Enumerable.Empty<ICompletionLoginInformation> ();
				}
				return ps.Plausible.JobState.Select (state => state.Status).OfType<ICompletionLoginInformation> ().Where (info => info.Completion != null);
			}
		}

		/// <summary>
		/// Validates the job pending.
		/// </summary>
		/// <returns><c>true</c> if the job is still pending validation; otherwise, <c>false</c>.</returns>
		public bool ValidateJobPending()
		{
			var ps = this.PlausibilityState;

			// Before any plausibility state is reported, or while the validity check is still
			// running, the job counts as pending whatever the individual receiver states say.
			if (ps == null || ps.ValidityPlausibilityChecking)
			{
				return true;
			}

			// An empty receiver list means nothing is pending, so the job counts as no longer
			// pending.
			return ps.Plausible.JobState.Any (s => s.Status.Pending ());
		}

		/// <summary>
		/// Validates the job finished.
		/// </summary>
		/// <returns><c>true</c> if the job is finished without errors; otherwise, <c>false</c>.</returns>
		/// <exception cref="System.InvalidOperationException">Invalid ValidityPlausibilityChecking state when JobFinished is true</exception>
		public bool ValidateJobFinished()
		{
			var ps = this.PlausibilityState;

			// Reaching this with the validity check still running is treated as a protocol
			// contradiction and raises rather than returning false.
			if (ps.ValidityPlausibilityChecking)
			{
				throw new InvalidOperationException ("Invalid ValidityPlausibilityChecking state when JobFinished is true");
			}

			// All succeeding over an empty receiver list yields true, so a job with no receiver
			// states counts as finished without errors.
			return ps.Plausible.JobState.All (s => s.Status.Success ());
		}
	}
}
