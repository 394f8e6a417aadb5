/*
 * Base for every receiver in a job-state reply. Subclasses fix the DomainId, and this class reads
 * the status children (Success, Processing, Ignored, Error and, before V4, Delayed) into typed
 * wrappers and folds them into one Status. It also finds the receiver's reference in an upload
 * request by ReceiverId.
 */
using System;

using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	public abstract class ReceiverState : SdModel, IReceiverState
	{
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
			get
			{
				return this.ReceiverId.InstanceName;
			}
		}

		public abstract DomainId DomainId
		{
			get;
		}

		public bool HasCompletionLoginInformation
		{
			get
			{
				var s = this.Success;
				return s != null && s.Completion != null;
			}
		}

		public IReceiverReference GetReference(UploadRequest request)
		{
			var id = this.ReceiverId;
			// Single throws when no processed reference has this receiver's id, or when more than
			// one does.
			return request.ProcessedReferences().Single(r => r.ReceiverId == id);
		}

		// not in version 4
		public IPlausibilityDelayed Delayed
		{
			get
			{
				// From V4 this property throws instead of returning null; StatusesHelper avoids
				// that by not asking for Delayed from V4 on.
				if (this.Version >= BrirelioVersion.V4)
				{
					throw this.PropertyNotAvailableException(SdcTag.Delayed);
				}
				var element = this.Element(SdcTag.Delayed);
				if (element != null)
				{
					return new PlausibilityDelayed(element, this.Version);
				}
				return null;
			}
		}

		public IPlausibilityIgnored Ignored
		{
			get
			{
				var element = this.Element(SdcTag.Ignored);
				if (element != null)
				{
					return new PlausibilityIgnored();
				}
				return null;
			}
		}

		public IPlausibilityProcessing Processing
		{
			get
			{
				var element = this.Element(SdcTag.Processing);
				if (element != null)
				{
					return new PlausibilityProcessing();
				}
				return null;
			}
		}

		public IPlausibilitySuccess Success
		{
			get
			{
				var element = this.Element(SdcTag.Success);
				if (element != null)
				{
					return new PlausibilitySuccess(element, this.Version);
				}
				return null;
			}
		}

		public IPlausibilityError Error
		{
			get
			{
				var element = this.Element(SdcTag.Error);
				if (element != null)
				{
					return new PlausibilityError(element, this.Version);
				}
				return null;
			}
		}

		public IPlausibilityStatus Status
		{
			get
			{
				// Exactly one status child must exist, because Single throws on none or on two.
				// For example, a receiver with both a Success and an Error element fails here.
				return this.Statuses.Single();
			}
		}

		public virtual ReceiverId ReceiverId
		{
			get
			{
				// Builds a domain-only id; InstitutionState overrides this to add
				// InstitutionIdRef.
				return new ReceiverId(this.DomainId);
			}
		}

		private IEnumerable<IPlausibilityStatus> Statuses
		{
			get
			{
				return this.StatusesHelper.Where(s => s != null);
			}
		}

		private IEnumerable<IPlausibilityStatus> StatusesHelper
		{
			get
			{
				// Each wrapper is built lazily as Single advances, and each absent child yields
				// null for Statuses to drop.
				yield return this.Success;
				yield return this.Processing;
				yield return this.Ignored;
				yield return this.Error;
				if (this.Version < BrirelioVersion.V4)
				{
					yield return this.Delayed;
				}
			}
		}
	}
}
