/*
 * Abstract enumerable list of notifications; each subclass chooses which child elements to
 * enumerate and which model wraps each. The allowed roots cover Notification, Warning and Info in
 * the Sd tags and Error, Warning and Info in the Sdc tags, so one class serves every list kind in
 * both tag sets.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class Notifications : SdModel, INotifications
	{
		/// <summary>
		/// Needs no XML; its enumerator is always empty.
		/// </summary>
		private class EmptyNotifications : EmptyModel, INotifications
		{
			public IEnumerator<INotification> GetEnumerator()
			{
				return Enumerable.Empty<INotification>().GetEnumerator ();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
			{
				return GetEnumerator ();
			}
		}
		/// <summary>
		/// One shared instance serves wherever an empty notification list is returned.
		/// </summary>
		public static readonly INotifications Empty = new EmptyNotifications();


		public abstract IEnumerator<INotification> GetEnumerator();

		#region Constructors
		public Notifications(XElement element) : base(element)
		{
		}

		public Notifications(XElement element, BrirelioVersion version) : base(element, version)
		{
		}
		#endregion

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#region Overrides
		/// <summary>
		/// Several root tags are allowed because the same list type is used for notification,
		/// warning and info containers.
		/// </summary>
		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.Notification;
				yield return SdTag.Warning;
				yield return SdTag.Info;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Error;
				yield return SdcTag.Warning;
				yield return SdcTag.Info;
			}
		}
		#endregion
	}
}
