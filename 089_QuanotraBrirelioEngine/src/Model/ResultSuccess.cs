using System.Collections.Generic;

namespace Quanotra.Brirelio.Engine.Model
{
	using System.Xml.Linq;
	
	/// <summary>
	/// Typed view of a result element; only a Success root tag is accepted.
	/// </summary>
	public class ResultSuccess : ResultStatus, IResultSuccess
	{
		public ResultSuccess(XElement element)
			: base(element)
		{
		}
		
		public ResultSuccess(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}
		
		
		//	ResultStatus (concrete class)
		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Success;
			}
		}
	}
}
