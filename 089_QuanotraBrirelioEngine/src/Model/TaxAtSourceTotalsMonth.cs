/*
 * Totals view that accepts only a TotalMonth root, reusing the base accessors for dates and
 * amounts.
 */
using System.Collections.Generic;

namespace Quanotra.Brirelio.Engine.Model
{
	using System.Xml.Linq;
	
	public class TaxAtSourceTotalsMonth : TaxAtSourceTotalsBase
	{
		public TaxAtSourceTotalsMonth(XElement element)
			: base(element)
		{
		}
		
		public TaxAtSourceTotalsMonth(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}
		
		
		//	SdModel (abstract class)
		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.TotalMonth;
			}
		}
	}
}
