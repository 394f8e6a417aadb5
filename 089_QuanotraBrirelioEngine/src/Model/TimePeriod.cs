/*
 * Read-only view of a Period element with required From and Until dates.
 */
using System.Collections.Generic;

namespace Quanotra.Brirelio.Engine.Model
{
	using System.Xml.Linq;
	
	public class TimePeriod : SdModel
	{
		public TimePeriod(XElement element)
			: base(element)
		{
		}

		public TimePeriod(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}
		
		
		//	System.DateTime From
		public System.DateTime From
		{
			get
			{
				// The non-nullable DateTime conversion throws when the From element is absent,
				// rather than returning a default date.
				return (System.DateTime) this.Element (SdTag.From);
			}
		}
		
		//	System.DateTime Until
		public System.DateTime Until
		{
			get
			{
				return (System.DateTime) this.Element (SdTag.Until);
			}
		}
		
		
		//	SdModel (abstract class)
		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Period;
			}
		}
	}
}
