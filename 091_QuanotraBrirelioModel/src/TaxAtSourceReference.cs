/*
 * Addresses a TaxAtSource institution; the institution id comes from the base class and the class
 * reports a two-way case. Unlike the insurance references, it does not implement
 * IInsuranceReference.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class TaxAtSourceReference : InstitutionReference
	{
		public TaxAtSourceReference(XElement element)
			: base(element)
		{
		}

		public TaxAtSourceReference(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.TaxAtSource;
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
				yield return SdcTag.TaxAtSource;
			}
		}
	}
}
