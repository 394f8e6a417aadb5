/*
 * Wraps the plausibility part of a reply. It holds a flag, stored only as whether a
 * ValidityPlausibilityChecking child exists, and an optional Plausible notifications child.
 */
using System.Xml.Linq;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Plausibility part, rooted at PlausibilityState.
	/// </summary>
	public class PlausibilityState : SdModel
	{
		public PlausibilityState(XElement element)
			: base(element)
		{
		}

		public PlausibilityState(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public bool ValidityPlausibilityChecking
		{
			get
			{
				// The getter only tests whether the element is present, so the element's content
				// has no effect on the value.
				return this.Element(SdcTag.ValidityPlausibilityChecking) != null;
			}
			set
			{
				this.ToggleElement(SdcTag.ValidityPlausibilityChecking, value);
			}
		}

		public PlausibleNotifications Plausible
		{
			get
			{
				var element = this.Element(SdcTag.Plausible);
				if (element != null)
				{
					return new PlausibleNotifications(element, this.Version);
				}
				return null;
			}
		}

		/// <summary>
		/// Lists the children in document order, with the flag before the notifications.
		/// </summary>
		protected override IEnumerable<SdcTag> OrderedSdcTags
		{
			get
			{
				yield return SdcTag.ValidityPlausibilityChecking;
				yield return SdcTag.Plausible;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.PlausibilityState;
			}
		}
	}
}
