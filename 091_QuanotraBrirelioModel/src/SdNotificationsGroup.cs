/*
 * Abstract notification group for Sd tags that exposes Warning and Info lists, mirroring the
 * Sdc-tag group defined beside FaultState.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class SdNotificationsGroup : SdModel, INotificationsGroup
	{
		public SdNotificationsGroup (XElement element) : base (element)
		{ }

		public SdNotificationsGroup (XElement element, BrirelioVersion version) : base (element, version)
		{ }

		public INotifications Warning
		{
			get { return GetNotifications (SdTag.Warning); }
		}

		public INotifications Info
		{
			get { return GetNotifications (SdTag.Info); }
		}
	}
}
