/*
 * Base for a receiver's plausibility state: each status (success, processing, ignored, error and,
 * before 4.0.3, delayed) is present when its child element exists. Status expects exactly one, and
 * Success also backs the completion check and institution credentials. The receiver id here is the
 * domain alone; subclasses may add to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quanotra;

namespace Quanotra.Brirelio.Engine.Model
{
	public abstract class ReceiverState
		: SdModel, IReceiverState
	{
		public abstract DomainId DomainId { get; }

		public ReceiverState(XElement element)
			: base(element)
		{
		}

		public ReceiverState(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public virtual string InstanceName
		{
			get { return this.ReceiverId.InstanceName; }
		}

		public bool HasCompletionLoginInformation
		{
			get
			{
				var success = this.Success;
				// True only when a success element exists and carries completion data.
				return success != null && success.Completion != null;
			}
		}

		/// <summary>
		/// Find the matching reference in a request message.
		/// </summary>
		public IReceiverReference GetReference(UploadRequest request)
		{
			// Single throws unless exactly one processed reference carries this receiver id.
			var receiverId = this.ReceiverId;
			return request.ProcessedReferences()
				.Single(r => r.ReceiverId == receiverId);
		}

		public IPlausibilityDelayed Delayed
		{
			get
			{
				// Delayed status does not exist from 4.0.3 on, so reading it throws.
				if (this.Version >= BrirelioVersion.v4_0_3) throw this.PropertyNotAvailableException(SdcTag.DelayedMessage);

				var element = this.Element(SdcTag.DelayedMessage);

				if (element != null)
				{
					return new PlausibilityDelayed(element, this.Version);
				}
				else
				{
					return null;
				}
			}
		}

		public IPlausibilityIgnored Ignored
		{
			get
			{
				var element = this.Element(SdcTag.IgnoredMessage);

				if (element != null)
				{
					// Ignored and Processing only signal presence, so their objects are not tied
					// to the element.
					return new PlausibilityIgnored();
				}
				else
				{
					return null;
				}
			}
		}

		public IPlausibilityProcessing Processing
		{
			get
			{
				var element = this.Element(SdcTag.ProcessingMessage);

				if (element != null)
				{
					return new PlausibilityProcessing();
				}
				else
				{
					return null;
				}
			}
		}

		public IPlausibilitySuccess Success
		{
			get
			{
				var element = this.Element(SdcTag.SuccessMessage);

				if (element != null)
				{
					return new PlausibilitySuccess(element, this.Version);
				}
				else
				{
					return null;
				}
			}
		}

		public IPlausibilityError Error
		{
			get
			{
				var element = this.Element(SdcTag.ErrorMessage);

				if (element != null)
				{
					return new PlausibilityError(element, this.Version);
				}
				else
				{
					return null;
				}
			}
		}

		public IPlausibilityStatus Status
		{
			get
			{
				// Single throws InvalidOperationException when no status element exists or several
				// do.
				return this.Statuses.Single();
			}
		}

		public virtual ReceiverId ReceiverId
		{
			get
			{
				// InstitutionState overrides this to add the institution reference.
				return new ReceiverId(this.DomainId);
			}
		}

		// statuses of a state (without delayed >= 4.0.3)
		private IEnumerable<IPlausibilityStatus> Statuses
		{
			get
			{
				return StatusesHelper.Where(s => s != null);
			}
		}

		private IEnumerable<IPlausibilityStatus> StatusesHelper
		{
			get
			{
				yield return this.Success;
				yield return this.Processing;
				yield return this.Ignored;
				yield return this.Error;

				// Delayed is read only before 4.0.3, since its getter throws later and would break
				// Status.
				if (this.Version < BrirelioVersion.v4_0_3)
				{
					yield return this.Delayed;
				}
			}
		}
	}

	/// <summary>
	/// Abstract base for office receivers, adding only IOfficeState.
	/// </summary>
	public abstract class OfficeState
		: ReceiverState, IOfficeState
	{
		public OfficeState(XElement element)
			: base(element)
		{
		}

		public OfficeState(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}
	}

	/// <summary>
	/// Delayed model behind IPlausibilityDelayed, built by ReceiverState.Delayed before 4.0.3.
	/// </summary>
	public class PlausibilityDelayed
		: Delayed, IPlausibilityDelayed
	{
		public PlausibilityDelayed(XElement element)
			: base(element)
		{
		}

		public PlausibilityDelayed(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}
	}
}
