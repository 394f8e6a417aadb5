/*
 * Base for receivers tied to one institution. It adds the InstitutionId attribute to the receiver
 * identity built from the subclass's domain.
 */
using System;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class InstitutionReference : ReceiverReference, IInstitutionReference
	{
		public InstitutionReference(XElement element)
			: base(element)
		{
		}

		public InstitutionReference(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public string InstitutionId
		{
			get
			{
				return (string) Attribute (SdAttribute.InstitutionId);
			}
		}

		public override ReceiverId ReceiverId
		{
			get
			{
				// Builds a new ReceiverId on each read; if the InstitutionId attribute is missing,
				// null is passed here.
				return new ReceiverId (this.DomainId, InstitutionId);
			}
		}

		public override void AssertValid()
		{
		}
	}
}
