using System.Linq;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Pension salary group rooted at AhvAvsSalaries. It enumerates one AhvAvsSalary for each AhvAvsSalary child, in
	/// document order.
	/// </summary>
	public class AhvAvsSalaryGroup : CustomerSalaryGroup, IInsuranceSalaryGroup
	{
		public AhvAvsSalaryGroup(XElement element)
			: base (element)
		{
		}

		public AhvAvsSalaryGroup(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.AhvAvs;
			}
		}

		protected override IEnumerable<ISalary> Salaries
		{
			get
			{
                return from element in this.Elements(SdTag.AhvAvsSalary) select new AhvAvsSalary(element, this.Version);
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.AhvAvsSalaries;
			}
		}
	}
}
