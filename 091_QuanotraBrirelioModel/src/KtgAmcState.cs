/*
 * Wraps a KtgAmc receiver element. From V4 its fixed DomainId makes CreateIdentification build a
 * KtgAmcIdentification from a CommonInsuranceInfo institution; before V4 the result is null.
 */
using System.Xml.Linq;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	public sealed class KtgAmcState : InsuranceState
	{
		public KtgAmcState(XElement element)
			: base(element)
		{
		}

		public KtgAmcState(XElement element, BrirelioVersion version)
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
