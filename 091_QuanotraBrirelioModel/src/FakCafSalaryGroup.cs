/*
 * Binds the family-allowance domain to the generic salary group. The base class enumerates
 * whatever Salaries yields, and this class supplies the root tag, DomainId.FakCaf and the child
 * tag to read.
 */
using System.Linq;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Family-allowance group rooted at FakCafSalaries. It enumerates one FakCafSalary for each FakCafSalary child,
	/// in document order.
	/// </summary>
	public class FakCafSalaryGroup : CustomerSalaryGroup, IInsuranceSalaryGroup
	{
		public FakCafSalaryGroup(XElement element)
			: base (element)
		{
		}

		public FakCafSalaryGroup(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.FakCaf;
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.FakCafSalaries;
			}
		}

		protected override IEnumerable<ISalary> Salaries
		{
			get
			{
                // The query is deferred, so each enumeration of the group reads the FakCafSalary
                // children again and builds new objects that carry the group's Version.
                return from element in this.Elements(SdTag.FakCafSalary) select new FakCafSalary(element, this.Version);
			}
		}
	}
}
