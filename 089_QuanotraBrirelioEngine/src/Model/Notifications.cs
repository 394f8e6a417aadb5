/*
 * Abstract notification list wrapping a comment, warning or delivery-delayed element. Subclasses
 * provide the typed enumerator, and the non-generic enumerator forwards to it. Empty supplies a
 * shared notification set with no element behind it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public abstract class Notifications : SdModel, INotifications
	{
		public abstract IEnumerator<INotification> GetEnumerator();

		public Notifications(XElement element)
			: base(element)
		{
		}

		public Notifications(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator ();
		}
		
		/// <summary>
		/// The root may be any of these plain tags or one of the data-block tags below.
		/// </summary>
		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get
			{
				yield return SdTag.OwisComments;
				yield return SdTag.PublicWarning;
				yield return SdTag.PublicDeliveryDelayed;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.DataBlockError;
				yield return SdcTag.DataBlockWarning;
				yield return SdcTag.DataBlockDeliveryDelayed;
			}
		}

		/// <summary>
		/// One shared instance built on EmptyModel whose enumerator yields nothing;
		/// BvgLppConsumerV3.Comment returns it.
		/// </summary>
		public static readonly INotifications Empty = new EmptyNotifications ();

		private class EmptyNotifications : EmptyModel, INotifications
		{
			public IEnumerator<INotification> GetEnumerator()
			{
				return Enumerable.Empty<INotification> ().GetEnumerator ();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator ();
			}
		}
	}
}
