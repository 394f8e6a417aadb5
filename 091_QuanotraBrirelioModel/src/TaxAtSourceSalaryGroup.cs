/*
 * Binds the tax-at-source domain to the generic salary group. This class supplies the root tag,
 * DomainId.TaxAtSource and the child tag to read. It implements IInstitutionSalaryGroup rather
 * than the insurance interface the other institution groups use.
 */
using System.Linq;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Withdrawal-tax group rooted at TaxAtSourceSalaries. It enumerates one TaxAtSourceSalary for each TaxAtSourceSalary
	/// child, in document order.
	/// </summary>
	public class TaxAtSourceSalaryGroup : CustomerSalaryGroup, IInstitutionSalaryGroup
	{
		public TaxAtSourceSalaryGroup(XElement element)
			: base (element)
		{
		}

		public TaxAtSourceSalaryGroup(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.TaxAtSource;
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.TaxAtSourceSalaries;
			}
		}

		protected override IEnumerable<ISalary> Salaries
		{
			get
			{
                // The query is deferred, so every enumeration of the group reads the
                // TaxAtSourceSalary children again and builds new TaxAtSourceSalary objects
                // carrying the group's Version.
                return from element in this.Elements(SdTag.TaxAtSourceSalary) select new TaxAtSourceSalary(element, this.Version);
			}
		}
	}
}
