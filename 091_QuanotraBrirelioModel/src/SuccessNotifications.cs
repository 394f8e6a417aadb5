/*
 * Notifications returned on success: inherited Warning and Info lists plus an optional success
 * code parsed from the Code child.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class SuccessNotifications : SdcNotificationsGroup
	{
		public SuccessNotifications (XElement element) : base (element)
		{
		}

		public SuccessNotifications (XElement element, BrirelioVersion version) : base (element, version)
		{
		}

		public SuccessCode? Code
		{
			get
			{
				var code = (string) Element (SdcTag.Code);
				// An absent code reads as null instead of failing; a present code is matched
				// ignoring case.
				if (code == null)
					return null;

				return (SuccessCode) Enum.Parse (typeof (SuccessCode), code, true);
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.Notification; }
		}
	}
}
