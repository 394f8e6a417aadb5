/*
 * Wraps the Statistic receiver entry, an office result rather than an insurance, reporting
 * DomainId.Statistic and accepting only the Statistic root tag.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class StatisticSalaryResult : UnderConstructionSalaryResult, IOfficeSalaryResult
	{
		public StatisticSalaryResult(XElement element)
			: base(element)
		{
		}
		public StatisticSalaryResult(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public override DomainId DomainId
		{
			get { return DomainId.Statistic; }
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.Statistic; }
		}
	}
}
