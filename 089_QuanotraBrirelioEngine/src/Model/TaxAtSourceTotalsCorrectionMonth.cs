/*
 * Totals view restricted to a CorrectionMonth root; all amount and date accessors come from
 * TaxAtSourceTotalsBase.
 */
using System.Collections.Generic;

namespace Quanotra.Brirelio.Engine.Model
{
	using System.Xml.Linq;
	
	public class TaxAtSourceTotalsCorrectionMonth : TaxAtSourceTotalsBase
	{
		public TaxAtSourceTotalsCorrectionMonth(XElement element)
			: base(element)
		{
		}
		
		public TaxAtSourceTotalsCorrectionMonth(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}
		
		
		//	SdModel (abstract class)
		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.CorrectionMonth;
			}
		}
	}
}
