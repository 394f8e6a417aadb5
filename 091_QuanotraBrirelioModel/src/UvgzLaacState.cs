/*
 * Wraps a UvgzLaac receiver element. From V4 its fixed DomainId makes CreateIdentification build a
 * UvgzLaacIdentification from a CommonInsuranceInfo institution; before V4 the result is null.
 */
using System.Xml.Linq;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	public sealed class UvgzLaacState : InsuranceState
	{
		public UvgzLaacState(XElement element)
			: base(element)
		{
		}

		public UvgzLaacState(XElement element, BrirelioVersion version)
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
