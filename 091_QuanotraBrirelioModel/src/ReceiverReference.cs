/*
 * Base for receiver references. Subclasses supply the domain and root tag, and the receiver
 * identity, instance name and two-way flag are derived from that domain.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class ReceiverReference : SdModel, IReceiverReference
	{
		public ReceiverReference(XElement element)
			: base(element)
		{
		}

		public ReceiverReference(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public bool ProcessByDistributor
		{
			get
			{
				// The bool cast throws ArgumentNullException when ProcessByDistributor is absent.
				return (bool) Element (SdcTag.ProcessByDistributor);
			}

			set
			{
				SetValue (SdcTag.ProcessByDistributor, value);
			}
		}

		public string InstanceName
		{
			get
			{
				return ReceiverId.InstanceName;
			}
		}

		public abstract DomainId DomainId
		{
			get;
		}

		public virtual bool IsTwoWayCase
		{
			get
			{
				return false;
			}
		}

		public virtual ReceiverId ReceiverId
		{
			get
			{
				// Builds a new id from the domain alone; InstitutionReference overrides this to
				// add the institution id.
				return new ReceiverId (this.DomainId);
			}
		}

		public override void AssertValid()
		{
		}

		protected override IEnumerable<SdcTag> OrderedSdcTags
		{
			get
			{
				yield return SdcTag.ProcessByDistributor;
			}
		}
	}
}
