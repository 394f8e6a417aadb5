using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Annuity entry under the tax domain. It reports DomainId.Tax, the same as TaxSalary; only its
	/// root tag TaxAnnuity differs.
	/// </summary>
	public class TaxAnnuity : CustomerSalary, IOfficeSalary
	{
		public TaxAnnuity(XElement element)
			: base (element)
		{
		}
		
		public TaxAnnuity(XElement element, BrirelioVersion version)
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
				yield return SdTag.TaxAnnuity;
			}
		}
	}
}
