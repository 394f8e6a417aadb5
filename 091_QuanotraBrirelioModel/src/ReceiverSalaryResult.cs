/*
 * Base for salary results returned by a receiver. Subclasses supply the status getters and the
 * domain, and Status picks the single status child that is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class ReceiverSalaryResult : SdcNotificationsGroup, IReceiverSalaryResult
	{
		public ReceiverSalaryResult(XElement element)
			: base(element)
		{
		}

		public ReceiverSalaryResult(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public virtual IResultError Error
		{
			get
			{
				XElement e = this.Element (SdcTag.Error);
				
				if (e != null)
				{
					return new ResultError (e, this.Version);
				}
				
				return null;
			}
		}

		public abstract ICompletionReleaseIsMissing CompletionReleaseIsMissing
		{
			get;
		}

		public abstract IResultProcessing Processing
		{
			get;
		}

		public abstract IResultSuccess Success
		{
			get;
		}

		public virtual IResultNotSupported NotSupported
		{
			get
			{
				return null;
			}
		}

		public IResultStatus Status
		{
			get
			{
				// Single throws InvalidOperationException unless exactly one of Processing,
				// CompletionReleaseIsMissing, Success and Error is non-null. For example, a result
				// that holds both a Processing and an Error child fails here.
				return this.Statuses.Single();
			}
		}

		private IEnumerable<IResultStatus> Statuses
		{
			get
			{
				return
					from s in this.StatusesHelper
					where s != null
					select s;
			}
		}

		private IEnumerable<IResultStatus> StatusesHelper
		{
			get
			{
				// All four getters run on every Status read and each builds a new wrapper, so
				// Status is recomputed from the XML each time.
				yield return this.Processing;
				yield return this.CompletionReleaseIsMissing;
				yield return this.Success;
				yield return this.Error;
			}
		}

		public abstract DomainId DomainId
		{
			get;
		}

		public ReceiverId ReceiverId
		{
			get
			{
				return new ReceiverId (this.DomainId);
			}
		}
	}
}
