/*
 * Binds the sickness-insurance domain to the generic salary group. This class supplies the root
 * tag, DomainId.KtgAmc and the child tag from which the base class's enumeration is built.
 */
using System.Linq;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Sickness-insurance group rooted at KtgAmcSalaries. It enumerates one KtgAmcSalary for each KtgAmcSalary
	/// child, in document order.
	/// </summary>
	public class KtgAmcSalaryGroup : CustomerSalaryGroup, IInsuranceSalaryGroup
	{
		public KtgAmcSalaryGroup(XElement element)
			: base (element)
		{
		}

		public KtgAmcSalaryGroup(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.KtgAmc;
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.KtgAmcSalaries;
			}
		}

		protected override IEnumerable<ISalary> Salaries
		{
			get
			{
                // The query is deferred, so every enumeration of the group reads the KtgAmcSalary
                // children again and builds new objects that carry the group's Version.
                return from element in this.Elements(SdTag.KtgAmcSalary) select new KtgAmcSalary(element, this.Version);
			}
		}
	}
}
