/*
 * Addresses a KtgAmc institution as a receiver. It keeps the base IsTwoWayCase value of false and
 * takes its institution id from InstitutionReference.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class KtgAmcReference : InstitutionReference, IInsuranceReference
	{
		public KtgAmcReference(XElement element)
			: base(element)
		{
		}

		public KtgAmcReference(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.KtgAmc;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.KtgAmc;
			}
		}
	}
}
