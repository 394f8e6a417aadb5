/*
 * Binds the accident-insurance domain to the generic salary group. This class supplies the root
 * tag, DomainId.UvgLaa and the child tag from which the base class's enumeration is built.
 */
using System.Linq;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Accident-insurance group rooted at UvgLaaSalaries. It enumerates one UvgLaaSalary for each UvgLaaSalary
	/// child, in document order.
	/// </summary>
	public class UvgLaaSalaryGroup : CustomerSalaryGroup, IInsuranceSalaryGroup
	{
		public UvgLaaSalaryGroup(XElement element)
			: base (element)
		{
		}

		public UvgLaaSalaryGroup(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.UvgLaa;
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.UvgLaaSalaries;
			}
		}

		protected override IEnumerable<ISalary> Salaries
		{
			get
			{
                // The query is deferred, so every enumeration of the group reads the UvgLaaSalary
                // children again and builds new objects that carry the group's Version.
                return from element in this.Elements(SdTag.UvgLaaSalary) select new UvgLaaSalary(element, this.Version);
			}
		}
	}
}
