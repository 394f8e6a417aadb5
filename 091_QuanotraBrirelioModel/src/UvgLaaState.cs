/*
 * Wraps a UvgLaa receiver element. From V4 its fixed DomainId makes CreateIdentification build a
 * UvgLaaIdentification from a CommonInsuranceInfo institution; before V4 the result is null.
 */
using System.Xml.Linq;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	public sealed class UvgLaaState : InsuranceState
	{
		public UvgLaaState(XElement element)
			: base(element)
		{
		}

		public UvgLaaState(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.UvgLaa;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.UvgLaa;
			}
		}
	}
}
