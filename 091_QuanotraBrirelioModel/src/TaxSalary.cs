/*
 * Tax-office salary entry, accepted only when rooted at TaxSalary. It shares DomainId.Tax with
 * TaxAnnuity and is one of the two kinds a TaxSalaryGroup enumerates.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class TaxSalary : CustomerSalary, IOfficeSalary
	{
		public TaxSalary(XElement element)
			: base (element)
		{
		}
		
		public TaxSalary(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.Tax;
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.TaxSalary;
			}
		}
	}
}
