/*
 * Addresses a BvgLpp institution as a receiver. The institution id comes from
 * InstitutionReference, and unlike FakCafReference, KtgAmcReference and UvgLaaReference, this
 * class reports a two-way case.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class BvgLppReference : InstitutionReference, IInsuranceReference
	{
		public BvgLppReference(XElement element)
			: base(element)
		{
		}

		public BvgLppReference(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.BvgLpp;
			}
		}

		public override bool IsTwoWayCase
		{
			get
			{
				return true;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.BvgLpp;
			}
		}
	}
}
