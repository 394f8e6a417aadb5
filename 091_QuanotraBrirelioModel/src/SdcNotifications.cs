/*
 * Notification list over Sdc tags: each enumeration wraps the Notification children as
 * SdcNotification models with this list's version. It also accepts the Sd Notification root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class SdcNotifications : Notifications
	{
		public SdcNotifications(XElement element) : base(element)
		{
		}

		public SdcNotifications(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		public override IEnumerator<INotification> GetEnumerator()
		{
			return 
				(from element in Elements(SdcTag.Notification)
				select (INotification) new SdcNotification (element, Version)).GetEnumerator();
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.Notification; }
		}
	}
}
