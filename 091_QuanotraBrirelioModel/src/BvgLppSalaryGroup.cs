using System.Linq;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Pension-fund group. Period salaries (BvgLppPeriodSalary) are counted only from V4 on; older versions
	/// expose salaries only.
	/// </summary>
	public class BvgLppSalaryGroup : CustomerSalaryGroup, IInsuranceSalaryGroup
	{
		public BvgLppSalaryGroup(XElement element)
			: base (element)
		{
		}

		public BvgLppSalaryGroup(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public IEnumerable<BvgLppSalary> BvgLppSalary
		{
			get
			{
				return from element in this.Elements (SdTag.BvgLppSalary) select new BvgLppSalary (element, this.Version);
			}
		}

		public IEnumerable<BvgLppPeriodSalary> BvgLppPeriodSalary
		{
			get
			{
				return from element in this.Elements (SdTag.BvgLppPeriodSalary) select new BvgLppPeriodSalary (element, this.Version);
			}
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.BvgLpp;
			}
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.BvgLppSalaries;
			}
		}

		/// <summary>
		/// The order of tags matters: BvgLppSalary comes first, and BvgLppPeriodSalary is allowed only from V4 on, so
		/// earlier documents reject period salaries.
		/// </summary>
		protected override IEnumerable<SdTag> OrderedSdTags
		{
			get
			{
				yield return SdTag.BvgLppSalary;
				
				if (this.Version >= BrirelioVersion.V4)
				{
					yield return SdTag.BvgLppPeriodSalary;
				}
			}
		}

		protected override IEnumerable<ISalary> Salaries
		{
            get
            {
				// Plain salaries come first, then period salaries, keeping the same order as
				// OrderedSdTags.
				IEnumerable<ISalary> salaries = this.BvgLppSalary.AsEnumerable<ISalary>();

                if (this.Version >= BrirelioVersion.V4)
                {
					// Below V4, any BvgLppPeriodSalary elements are left out of the enumeration even though
					// the BvgLppPeriodSalary property still reads them.
					salaries = salaries.Concat(this.BvgLppPeriodSalary);
				}
				
				return salaries;
			}
		}
	}
}
