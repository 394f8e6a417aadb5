/*
 * Read-only view of a tax-at-source totals element whose root may be CorrectionMonth, TotalMonth
 * or TotalYear; each of the three subclasses narrows this to one tag. The date and period children
 * are optional, while a missing amount fails on read.
 */
using System.Collections.Generic;

namespace Quanotra.Brirelio.Engine.Model
{
	using System.Xml.Linq;
	
	public class TaxAtSourceTotalsBase : SdModel
	{
		public TaxAtSourceTotalsBase(XElement element)
			: base(element)
		{
		}
		
		public TaxAtSourceTotalsBase(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}
		
		
		//	CurrentMonth? CurrentMonth
		public System.DateTime? CurrentMonth
		{
			get
			{
				return (System.DateTime?) this.Element (SdTag.CurrentMonth);
			}
		}
		
		//	Month Month
		public System.DateTime? Month
		{
			get
			{
				// Null when no Month element is present.
				return (System.DateTime?) this.Element (SdTag.Month);
			}
		}
		
		//	Period? Period
		public TimePeriod Period
		{
			get
			{
				var element = this.Element (SdTag.Period);
				// Null when no Period element exists; otherwise a view that shares this version.
				return element == null ? null : new TimePeriod (element, this.Version);
			}
		}
		
		//	decimal TotalTaxableEarning
		public decimal TotalTaxableEarning
		{
			get
			{
				// The explicit decimal conversion throws when the element is absent, so a missing
				// amount fails here instead of reading as zero.
				return (decimal) this.Element (SdTag.TotalTaxableEarning);
			}
		}
		
		//	decimal TotalTaxAtSource
		public decimal TotalTaxAtSource
		{
			get
			{
				return (decimal) this.Element (SdTag.TotalTaxAtSource);
			}
		}
		
		//	decimal TotalCommission
		public decimal TotalCommission
		{
			get
			{
				return (decimal) this.Element (SdTag.TotalCommission);
			}
		}
		
		
		//	SdModel (abstract class)
		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.CorrectionMonth;
				yield return SdTag.TotalMonth;
				yield return SdTag.TotalYear;
			}
		}
	}
}
