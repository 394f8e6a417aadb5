/*
 * Addresses a UvgzLaac institution as a receiver in the same domain that UvgzLaacInstance reports.
 * The institution id comes from the base class, and IsTwoWayCase stays false.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class UvgzLaacReference : InstitutionReference, IInsuranceReference
	{
		public UvgzLaacReference(XElement element)
			: base(element)
		{
		}

		public UvgzLaacReference(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.UvgzLaac;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.UvgzLaac;
			}
		}
	}
}
