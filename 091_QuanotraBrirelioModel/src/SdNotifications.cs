/*
 * Notification list over Sd tags: each enumeration runs a new query over the Notification children
 * and wraps each child as an SdNotification with this list's version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class SdNotifications : Notifications
	{
		public SdNotifications(XElement element) : base(element)
		{
		}

		public SdNotifications(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		public override IEnumerator<INotification> GetEnumerator()
		{
			return 
				(from element in Elements(SdTag.Notification)
				select (INotification) new SdNotification (element, Version)).GetEnumerator();
		}
	}
}
