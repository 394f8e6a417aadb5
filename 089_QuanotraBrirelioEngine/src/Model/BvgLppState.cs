/*
 * Insurance state for the BvgLpp domain: the fixed DomainId feeds the ReceiverId and sends
 * InstitutionState.CreateIdentification to BvgLppIdentification.Create in every version; only an
 * Lpp85 root is allowed.
 */
using Quanotra.Brirelio;
using Quanotra;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public sealed class BvgLppState
		: InsuranceState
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
			get { return DomainId.BvgLpp; }
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Lpp85;
			}
		}
	}
}
