/*
 * Groups the notifications returned with a fault. An abstract Sdc group supplies Warning and Info
 * lists; FaultState adds an Error list and a fault code parsed from text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class SdcNotificationsGroup : SdModel, INotificationsGroup
	{
		public SdcNotificationsGroup(XElement element) : base(element)
		{
		}

		public SdcNotificationsGroup(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		public INotifications Warning {
			get { return GetNotifications(SdcTag.Warning); }
		}

		public INotifications Info {
			get { return GetNotifications(SdcTag.Info); }
		}
	}

	public class FaultState : SdcNotificationsGroup
	{
		public FaultState(XElement element) : base(element)
		{
		}

		public FaultState(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		public FaultCode Code
		{
			get
			{
				// Underscores are stripped and case is ignored, so a raw code "A_B" matches a
				// member named AB; a missing code fails earlier, since Replace is called on null.
				var code = RawCode.Replace("_", string.Empty);
				return (FaultCode)Enum.Parse(typeof(FaultCode), code, true);
			}
		}

		private string RawCode
		{
			get { return (string) Element(SdcTag.Code); }
		}

		public INotifications Error
		{
			get { return GetNotifications(SdcTag.Error); }
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.FaultState; }
		}
	}
}
