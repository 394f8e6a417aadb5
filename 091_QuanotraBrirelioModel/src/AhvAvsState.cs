/*
 * Wraps an AhvAvs receiver element from a job-state reply. Its fixed DomainId keys the ReceiverId,
 * and from V4 it makes CreateIdentification build an AhvAvsIdentification from an AhvAvsInfo.
 */
using System.Xml.Linq;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	public sealed class AhvAvsState : InsuranceState
	{
		public AhvAvsState(XElement element)
			: base(element)
		{
		}

		public AhvAvsState(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.AhvAvs;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.AhvAvs;
			}
		}
	}
}
