using System.Linq;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Supplementary accident group rooted at UvgzLaacSalaries. It enumerates one UvgzLaacSalary for each
	/// UvgzLaacSalary child, in document order.
	/// </summary>
	public class UvgzLaacSalaryGroup : CustomerSalaryGroup, IInsuranceSalaryGroup
	{
		public UvgzLaacSalaryGroup(XElement element)
			: base (element)
		{
		}

		public UvgzLaacSalaryGroup(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.UvgzLaac;
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.UvgzLaacSalaries;
			}
		}

		protected override IEnumerable<ISalary> Salaries
		{
			get
			{
                return from element in this.Elements(SdTag.UvgzLaacSalary) select new UvgzLaacSalary(element, this.Version);
			}
		}
	}
}
