/*
 * Wraps a CompletionReleaseIsMissing status element as an AHV-AVS result status, so it also has
 * the inherited Institution getter; AhvAvsSalaryResult creates it.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class AhvAvsCompletionReleaseIsMissing : AhvAvsMinimalResultStatus, ICompletionReleaseIsMissing
	{
		public AhvAvsCompletionReleaseIsMissing(XElement element)
			: base(element)
		{
		}

		public AhvAvsCompletionReleaseIsMissing(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		/// <summary>
		/// Narrows the four tags listed by the base class to this single tag.
		/// </summary>
		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.CompletionReleaseIsMissing;
			}
		}
	}
}
