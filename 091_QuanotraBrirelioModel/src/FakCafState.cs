/*
 * Wraps a FakCaf receiver element. Its fixed DomainId keys the ReceiverId, and from V4 it makes
 * CreateIdentification build a FakCafIdentification from a FakCafInfo institution.
 */
using System.Xml.Linq;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	public sealed class FakCafState : InsuranceState
	{
		public FakCafState(XElement element)
			: base(element)
		{
		}

		public FakCafState(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.FakCaf;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.FakCaf;
			}
		}
	}
}
