using System.Collections.Generic;

namespace Quanotra.Brirelio.Engine.Model
{
	using System.Xml.Linq;
	
	/// <summary>
	/// Typed view of a result element that is still being processed; only a Processing root
	/// tag is accepted.
	/// </summary>
	public class ResultProcessing : ResultStatus, IResultProcessing
	{
		public ResultProcessing(XElement element)
			: base(element)
		{
		}
		
		public ResultProcessing(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}
		
		
		//	System.DateTime? ExpectedAvailability
		public System.DateTime? ExpectedAvailability
		{
			get
			{
				// Null when the ExpectedAvailability element is absent, because the cast is to a
				// nullable DateTime.
				return (System.DateTime?) this.Element (SdcTag.ExpectedAvailability);
			}
		}
		
		
		//	ResultStatus (concrete class)
		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Processing;
			}
		}
		
	}
}
