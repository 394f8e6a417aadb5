/*
 * Error view typed as IResultError; it reuses the Error accessors and accepts the same Error root
 * tag.
 */
using System.Collections.Generic;

namespace Quanotra.Brirelio.Engine.Model
{
	using System.Xml.Linq;
	
	public class ResultError : Error, IResultError
	{
		public ResultError(XElement element)
			: base(element)
		{
		}
		
		public ResultError(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}
		
		
		//	AddresseeContext AddresseeContext
		public AddresseeContext AddresseeContext
		{
			get
			{
				throw new System.NotSupportedException ();
			}
		}
		
		
		//	Error (concrete class)
		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Error;
			}
		}
	}
}
