/*
 * Wraps the Statistic office element of a job-state reply. JobState reads it through Element and
 * drops it from Offices when it is absent.
 */
using System.Xml.Linq;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	public sealed class StatisticState : OfficeState
	{
		public StatisticState(XElement element)
			: base(element)
		{
		}

		public StatisticState(XElement element, BrirelioVersion version)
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
