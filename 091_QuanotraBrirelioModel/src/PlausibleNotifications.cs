/*
 * Notifications returned for a plausibility result: inherited Warning and Info lists plus an
 * optional JobState child, wrapped with this model's version.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class PlausibleNotifications : SdcNotificationsGroup
	{
		public PlausibleNotifications(XElement element) : base(element)
		{
		}

		public PlausibleNotifications(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		public JobState JobState {
			get
			{
				var element = Element(SdcTag.JobState);

				if (element != null)
					return new JobState(element, Version);
				return null;
			}
		}

		/// <summary>
		/// Lists this model's child tags in order: Warning, then Info, then JobState.
		/// </summary>
		protected override IEnumerable<SdcTag> OrderedSdcTags
		{
			get
			{
				yield return SdcTag.Warning;
				yield return SdcTag.Info;
				yield return SdcTag.JobState;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.Plausible; }
		}
	}
}
