/*
 * Binds the statistics-office domain to the generic salary group. This class supplies the root
 * tag, DomainId.Statistic and the child tag that the base class enumerates as ISalary items.
 */
using System.Linq;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Statistics-office group rooted at StatisticSalaries. It enumerates one StatisticSalary for each StatisticSalary
	/// child, in document order.
	/// </summary>
	public class StatisticSalaryGroup : CustomerSalaryGroup, IOfficeSalaryGroup
	{
		public StatisticSalaryGroup(XElement element)
			: base (element)
		{
		}

		public StatisticSalaryGroup(XElement element, BrirelioVersion version)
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
				yield return SdTag.StatisticSalaries;
			}
		}

		protected override IEnumerable<ISalary> Salaries
		{
			get
			{
                // The query is deferred, so every enumeration of the group reads the
                // StatisticSalary children again and builds new StatisticSalary objects with the
                // group's Version.
                return from element in this.Elements(SdTag.StatisticSalary) select new StatisticSalary(element, this.Version);
			}
		}
	}
}
