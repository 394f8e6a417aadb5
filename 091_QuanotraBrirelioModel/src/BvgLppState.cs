/*
 * Wraps a BvgLpp receiver element. Its fixed DomainId sends InstitutionState.CreateIdentification
 * down the BvgLppIdentification.Create path, which is the only path that also runs before V4.
 */
using System.Xml.Linq;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	public sealed class BvgLppState : InsuranceState
	{
		public BvgLppState(XElement element)
			: base(element)
		{
		}

		public BvgLppState(XElement element, BrirelioVersion version)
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

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.BvgLpp;
			}
		}
	}
}
