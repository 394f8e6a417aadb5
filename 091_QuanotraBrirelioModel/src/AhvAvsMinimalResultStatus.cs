/*
 * Shared base for the AHV-AVS result statuses. Each subclass wraps one status element and narrows
 * the tag list below to its own tag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class AhvAvsMinimalResultStatus : ResultStatus
	{
		public AhvAvsMinimalResultStatus(XElement element)
			: base(element)
		{
		}

		public AhvAvsMinimalResultStatus(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		/// <summary>
		/// Builds a new AhvAvsInstance from the Institution child on each read, passing on this
		/// wrapper's Version; returns null when that child is absent.
		/// </summary>
		public AhvAvsInstance Institution
		{
			get
			{
				XElement e = this.Element (SdcTag.Institution);

				if (e != null)
				{
					return new AhvAvsInstance (e, this.Version);
				}

				return null;
			}
		}

		/// <summary>
		/// Differs from ResultStatus by listing NotSupported where ResultStatus lists Error.
		/// </summary>
		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.CompletionReleaseIsMissing;
				yield return SdcTag.Processing;
				yield return SdcTag.Success;
				yield return SdcTag.NotSupported;
			}
		}
	}
}
