/*
 * Reads a fault response: the ResponseFacts text becomes a FaultCode, and error notifications come
 * from the ErrorMessage children.
 */
using Quanotra;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public class FaultState
		: SdcNotificationsGroup
	{
		public FaultState(XElement element)
			: base(element)
		{
		}

		public FaultState(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public FaultCode Code
		{
			get
			{
				// Underscores are dropped and case ignored, so "Some_Code" would match a member
				// named SomeCode; an unknown name makes Enum.Parse throw ArgumentException.
				string code = this.RawCode.Replace("_", string.Empty);
				return (FaultCode) Enum.Parse(typeof (FaultCode), code, ignoreCase: true);
			}
		}

		public INotifications Error 
		{
			get { return this.GetNotifications(SdcTag.ErrorMessage); } 
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Response;
			}
		}

		private string RawCode
		{
			get 
			{
				return (string) this.Element(SdcTag.ResponseFacts); 
			}
		}
	}
}
