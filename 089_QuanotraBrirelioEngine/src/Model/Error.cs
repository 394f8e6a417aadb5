/*
 * Read-only typed view of an Error element: each optional child is read on demand from the
 * element, and an absent child yields null.
 */
using System.Collections.Generic;

namespace Quanotra.Brirelio.Engine.Model
{
	using System.Xml.Linq;
	
	public class Error : SdModel, IError
	{
		public Error(XElement element)
			: base(element)
		{
		}
		
		public Error(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}
		
		
		//	optional EndUserInformation
		public string EndUserInformation
		{
			get
			{
				return (string) this.Element (SdcTag.EndUserInformation);
			}
		}
		
		//	optional DetailInformation
		public string DetailInformation
		{
			get
			{
				return (string) this.Element (SdcTag.DetailInformation);
			}
		}
		
		//	optional FaultInformation
		public SalaryDeclarationFault FaultInformation
		{
			get
			{
				var element = this.Element (SdcTag.FaultInformation);
				// The fault view shares this model's version and is rebuilt on every read.
				return element == null ? null : new SalaryDeclarationFault (element, this.Version);
			}
		}
		
		
		//	SdModel (abstract class)
		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Error;
			}
		}
	}
}
