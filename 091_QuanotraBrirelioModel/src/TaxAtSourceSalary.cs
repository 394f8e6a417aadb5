using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Withdrawal-tax salary for one canton and municipality, holding the current month and any
	/// corrections.
	/// </summary>
	public class TaxAtSourceSalary : InstitutionSalary
	{
		public TaxAtSourceSalary(XElement element)
			: base (element)
		{
		}

		public TaxAtSourceSalary(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public Canton TaxAtSourceCanton
		{
			get
			{
				string value = (string) this.Element (SdTag.TaxAtSourceCanton);
				// Parsing is case-sensitive. A missing TaxAtSourceCanton gives null and Enum.Parse throws.
				return (Canton) System.Enum.Parse (typeof (Canton), value);
			}
		}

		public int TaxAtSourceMunicipalityId
		{
			get
			{
				// An int cast of a missing element throws, so TaxAtSourceMunicipalityId is required.
				return (int) this.Element (SdTag.TaxAtSourceMunicipalityId);
			}
		}

		public AccountingPeriod CurrentMonth
		{
			get
			{
				System.DateTime month = (System.DateTime) this.Element (SdTag.CurrentMonth);
				return new AccountingPeriod.Month (month);
			}
		}

		public bool CurrentConfirmed
		{
			get
			{
				// Confirmation is shown only by CurrentConfirmed being present; its content is never read.
				return this.Element (SdTag.CurrentConfirmed) != null;
			}
		}

		public System.Collections.Generic.IEnumerable<CorrectionResult> Correction
		{
			get
			{
                // Evaluated lazily, so every enumeration builds new CorrectionResult objects.
                return
                    from element in this.Elements(SdTag.Correction)
                    select new CorrectionResult(element, this.Version);
			}
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.TaxAtSource;
			}
		}

		/// <summary>
		/// Checks nothing on purpose; the comment says certification values are checked by hand and
		/// a missing statement is normal.
		/// </summary>
		public override void AssertValid()
		{
			//	Pour les certifications, il faut manuellement contrôler les valeurs
			//	indiquées ! Il est parfaitement normal qu'un décompte ne vienne pas.
		}

		protected override System.Collections.Generic.IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.TaxAtSourceSalary;
			}
		}
	}
}
