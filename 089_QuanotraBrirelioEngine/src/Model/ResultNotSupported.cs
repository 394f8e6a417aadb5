using System.Collections.Generic;

namespace Quanotra.Brirelio.Engine.Model
{
	using System.Xml.Linq;
	
	/// <summary>
	/// Typed view of a result element; only a NotSupported root tag is accepted by the base
	/// checks.
	/// </summary>
	public class ResultNotSupported : ResultStatus, IResultNotSupported
	{
		public ResultNotSupported(XElement element)
			: base(element)
		{
		}
		
		public ResultNotSupported(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}
		
		
		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.NotSupported;
			}
		}
		
	}
}
