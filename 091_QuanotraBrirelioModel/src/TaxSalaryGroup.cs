/*
 * Reads a tax-office group whose children are salaries and annuities. The typed properties expose
 * each kind on its own, and Salaries joins them for the base class's enumeration.
 */
using System.Linq;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Tax-office group that holds two kinds of entry, salaries (TaxSalary) and annuities (TaxAnnuity),
	/// both with DomainId.Tax.
	/// </summary>
	public class TaxSalaryGroup : CustomerSalaryGroup, IOfficeSalaryGroup
	{
		public TaxSalaryGroup(XElement element)
			: base (element)
		{
		}
		
		public TaxSalaryGroup(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public IEnumerable<TaxAnnuity> TaxAnnuity
		{
			get
			{
				return from element in this.Elements (SdTag.TaxAnnuity) select new TaxAnnuity (element, this.Version);
			}
		}

		public IEnumerable<TaxSalary> TaxSalary
		{
			get
			{
				return from element in this.Elements (SdTag.TaxSalary) select new TaxSalary (element, this.Version);
			}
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
				yield return SdTag.TaxSalaries;
			}
		}

		protected override IEnumerable<ISalary> Salaries
		{
			get
			{
				// Order follows kind, not the document: all TaxSalary entries come first, then all
				// TaxAnnuity entries. For example, children salary A, annuity B and salary C
				// enumerate as A, C, B. Both parts are deferred and read again on each
				// enumeration.
				return
					this.TaxSalary.AsEnumerable<ISalary> ().Concat (
					this.TaxAnnuity.AsEnumerable<ISalary> ());
			}
		}
	}
}
