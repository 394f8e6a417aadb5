/*
 * Totals view that accepts only a TotalYear root; its dates and amounts are read by the base
 * accessors.
 */
using System.Collections.Generic;

namespace Quanotra.Brirelio.Engine.Model
{
	using System.Xml.Linq;
	
	public class TaxAtSourceTotalsPeriod : TaxAtSourceTotalsBase
	{
		public TaxAtSourceTotalsPeriod(XElement element)
			: base(element)
		{
		}
		
		public TaxAtSourceTotalsPeriod(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}
		
		
		//	SdModel (abstract class)
		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.TotalYear;
			}
		}
	}
}
