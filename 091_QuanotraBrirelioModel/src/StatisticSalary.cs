using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Statistics-office salary entry; it is one of the items a StatisticSalaryGroup enumerates
	/// from its StatisticSalary children.
	/// </summary>
	public class StatisticSalary : CustomerSalary, IOfficeSalary
	{
		public StatisticSalary(XElement element)
			: base (element)
		{
		}

		public StatisticSalary(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.Statistic;
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.StatisticSalary;
			}
		}
	}
}
