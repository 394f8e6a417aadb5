/*
 * Addresses the tax receiver by domain only, because it derives from ReceiverReference rather than
 * InstitutionReference; IsTwoWayCase keeps its default of false.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class TaxReference : ReceiverReference, ITaxReference
	{
		public TaxReference(XElement element)
			: base(element)
		{
		}

		public TaxReference(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.Tax;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Tax;
			}
		}
	}
}
