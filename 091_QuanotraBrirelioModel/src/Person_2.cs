
/*
 * Gives typed access to one person element: particulars, work data and nine salary groups. Each is
 * wrapped anew on every read and is null when its child is absent. The private helpers list the
 * groups by category, nulls included, and the public properties filter out the nulls and flatten
 * the groups into single salaries. Institution groups are the six insurance groups plus the
 * tax-at-source group from V4 on, office groups are tax and statistic, and AllSalaryGroups joins
 * the institution and office lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// This is the Person element.
	/// </summary>
	public partial class Person : SdModel
	{
		public Person(XElement element)
			: base (element)
		{
		}

		public Person(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public Particulars Particulars
		{
			get
			{
				var e = this.Element (SdTag.Particulars);
				return e == null ? null : new Particulars (e, this.Version);
			}
		}

		public Work Work
		{
			get
			{
				var e = this.Element (SdTag.Work);
				return e == null ? null : new Work (e, this.Version);
			}
		}

		public AhvAvsSalaryGroup AhvAvsSalaryGroup
		{
			get
			{
				var e = this.Element (SdTag.AhvAvsSalaries);
				return e == null ? null : new AhvAvsSalaryGroup (e, this.Version);
			}
		}

		public UvgLaaSalaryGroup UvgLaaSalaryGroup
		{
			get
			{
				var e = this.Element (SdTag.UvgLaaSalaries);
				return e == null ? null : new UvgLaaSalaryGroup (e, this.Version);
			}
		}

		public UvgzLaacSalaryGroup UvgzLaacSalaryGroup
		{
			get
			{
				var e = this.Element (SdTag.UvgzLaacSalaries);
				return e == null ? null : new UvgzLaacSalaryGroup (e, this.Version);
			}
		}

		public KtgAmcSalaryGroup KtgAmcSalaryGroup
		{
			get
			{
				var e = this.Element (SdTag.KtgAmcSalaries);
				return e == null ? null : new KtgAmcSalaryGroup (e, this.Version);
			}
		}

		public BvgLppSalaryGroup BvgLppSalaryGroup
		{
			get
			{
				var e = this.Element (SdTag.BvgLppSalaries);
				return e == null ? null : new BvgLppSalaryGroup (e, this.Version);
			}
		}

		public FakCafSalaryGroup FakCafSalaryGroup
		{
			get
			{
				var e = this.Element (SdTag.FakCafSalaries);
				return e == null ? null : new FakCafSalaryGroup (e, this.Version);
			}
		}

		/// <summary>
		/// Note that this may be null if the schema is brirelio 3.
		/// </summary>
		public TaxSalaryGroup TaxSalaryGroup
		{
			get
			{
				var e = this.Element (SdTag.TaxSalaries);
				return e == null ? null : new TaxSalaryGroup (e, this.Version);
			}
		}

		/// <summary>
		/// Note that this may be null if the schema is brirelio 3.
		/// </summary>
		public StatisticSalaryGroup StatisticSalaryGroup
		{
			get
			{
				var e = this.Element (SdTag.StatisticSalaries);
				return e == null ? null : new StatisticSalaryGroup (e, this.Version);
			}
		}

		public TaxAtSourceSalaryGroup TaxAtSourceSalaryGroup
		{
			get
			{
				var e = this.Element (SdTag.TaxAtSourceSalaries);
				return e == null ? null : new TaxAtSourceSalaryGroup (e, this.Version);
			}
		}

		public IEnumerable<IInsuranceSalaryGroup> InsuranceSalaryGroups
		{
			get
			{
				// Nulls must be removed here because the helper yields every slot, present or not;
				// a person with only AHV and BVG salaries gives two groups.
				return this.InsuranceSalaryGroupsHelper.Where (x => x != null);
			}
		}

		public IEnumerable<IInstitutionSalaryGroup> InstitutionSalaryGroups
		{
			get
			{
				return this.InstitutionSalaryGroupsHelper.Where (x => x != null);
			}
		}

		public IEnumerable<IOfficeSalaryGroup> OfficeSalaryGroups
		{
			get
			{
				return this.OfficeSalaryGroupsHelper.Where (x => x != null);
			}
		}

		public IEnumerable<ISalaryGroup> AllSalaryGroups
		{
			get
			{
				// Insurance groups already sit inside InstitutionSalaryGroups, so adding
				// InsuranceSalaryGroups here would list them twice. For example, V4 with AHV,
				// tax-at-source and tax groups present gives three groups.
				return this.InstitutionSalaryGroups.AsEnumerable<ISalaryGroup> ().Concat (this.OfficeSalaryGroups);
			}
		}
		
		public IEnumerable<IInsuranceSalary> InsuranceSalaries
		{
			get
			{
				// Cast checks each salary as it is enumerated and throws InvalidCastException if
				// one does not implement IInsuranceSalary.
				return this.InsuranceSalaryGroups.SelectMany (x => x.Cast<IInsuranceSalary> ());
			}
		}

		public IEnumerable<IInstitutionSalary> InstitutionSalaries
		{
			get
			{
				return this.InstitutionSalaryGroups.SelectMany (x => x.Cast<IInstitutionSalary> ());
			}
		}

		public IEnumerable<IOfficeSalary> OfficeSalaries
		{
			get
			{
				return this.OfficeSalaryGroups.SelectMany (x => x.Cast<IOfficeSalary> ());
			}
		}

		public IEnumerable<ISalary> AllSalaries
		{
			get
			{
				// Each group is itself a sequence of salaries, so SelectMany flattens all present
				// groups into one stream, institution groups first.
				return this.AllSalaryGroups.SelectMany (x => x);
			}
		}

		public IEnumerable<string> LppCodes
		{
			get
			{
				// With no BVG group the result is an empty sequence. Null or empty codes are
				// skipped, so two salaries with codes "A" and "" give just "A".
				var lpp = this.BvgLppSalaryGroup;
				if (lpp != null)
				{
					foreach (var salary in lpp.BvgLppSalary)
					{
						var code = salary.BvgLppCode;
						if (!string.IsNullOrEmpty (code))
						{
							yield return code;
						}
					}
				}
			}
		}
		

		public override void AssertValid()
		{
		}

		#region Helpers
		
		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Person;
			}
		}

		/// <summary>
		/// Yields all six slots in a fixed order, from AHV to FAK, with null for each missing
		/// group; the public properties filter these out.
		/// </summary>
		private IEnumerable<IInsuranceSalaryGroup> InsuranceSalaryGroupsHelper
		{
			get
			{
				yield return this.AhvAvsSalaryGroup;
				yield return this.UvgLaaSalaryGroup;
				yield return this.UvgzLaacSalaryGroup;
				yield return this.KtgAmcSalaryGroup;
				yield return this.BvgLppSalaryGroup;
				yield return this.FakCafSalaryGroup;
			}
		}

		private IEnumerable<IInstitutionSalaryGroup> InstitutionSalaryGroupsHelper
		{
			get
			{
				foreach (var group in this.InsuranceSalaryGroupsHelper)
				{
					yield return group;
				}
				// The TaxAtSourceSalaryGroup property itself does not check the version, so under
				// V3 an existing element can be read there but is left out of this list.
				if (this.Version >= BrirelioVersion.V4)
				{
					yield return this.TaxAtSourceSalaryGroup;
				}
			}
		}

		private IEnumerable<IOfficeSalaryGroup> OfficeSalaryGroupsHelper
		{
			get
			{
				// The tax and statistic groups may both be absent under brirelio 3, so this can
				// yield two nulls.
				yield return this.TaxSalaryGroup;
				yield return this.StatisticSalaryGroup;
			}
		}
		
		#endregion
	}
}
