/*
 * Addresses the statistic receiver by domain only. Because it derives from ReceiverReference, its
 * ReceiverId carries no institution id and IsTwoWayCase stays false.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class StatisticReference : ReceiverReference, IStatisticReference
	{
		public StatisticReference(XElement element)
			: base(element)
		{
		}

		public StatisticReference(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.Statistic;
			}
		}		

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Statistic;
			}
		}
	}
}
