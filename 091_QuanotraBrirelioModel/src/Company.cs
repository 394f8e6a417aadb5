
/*
 * Exposes the top-level sections of a company element as typed wrappers: description, staff,
 * institutions, salary totals, salary counters and statistic. Each getter looks up its child on
 * every call and returns null when the child is absent. Otherwise it builds a wrapper around that
 * child and passes this model's Version down, so nested models read with the same schema version.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	// This is the Enterprise element.
	public partial class Company : SdModel
	{
		public Company(XElement element)
			: base (element)
		{
		}

		public Company(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public CompanyDescription CompanyDescription
		{
			get
			{
				// A new wrapper is created on each access, so two reads give two distinct objects
				// over the same XML.
				var e = this.Element (SdTag.CompanyDescription);
				return e == null ? null : new CompanyDescription (e, this.Version);
			}
		}

		public Persons Staff
		{
			get
			{
				var e = this.Element (SdTag.Staff);
				return e == null ? null : new Persons (e, this.Version);
			}
		}
		
		public Institutions Institutions
		{
			get
			{
				var e = this.Element (SdTag.Institutions);
				return e == null ? null : new Institutions (e, this.Version);
			}
		}

		public SalaryTotals SalaryTotals
		{
			get
			{
				var e = this.Element (SdTag.SalaryTotals);
				return e == null ? null : new SalaryTotals (e, this.Version);
			}
		}

		public SalaryCounters SalaryCounters
		{
			get
			{
				var e = this.Element (SdTag.SalaryCounters);
				return e == null ? null : new SalaryCounters (e, this.Version);
			}
		}

		public CompanyStatistic Statistic
		{
			get
			{
				var e = this.Element (SdTag.Statistic);
				return e == null ? null : new CompanyStatistic (e, this.Version);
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
				yield return SdTag.Company;
			}
		}
		
		#endregion
	}
}
