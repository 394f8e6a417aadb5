/*
 * Wraps the Summary element of an AHV-AVS result and exposes the person count.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// The <c>AhvAvsSummary</c> class models the AHV-AVS
	/// summary complex type.
	/// </summary>
	public class AhvAvsSummary : SdModel
	{
		public AhvAvsSummary(XElement element)
			: base(element)
		{
		}

		public AhvAvsSummary(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public int NumberOfPersonTags
		{
			get
			{
				// The int cast throws ArgumentNullException if NumberOfPersonTags is missing and
				// FormatException if its text is not an integer.
				return (int) this.Element (SdTag.NumberOfPersonTags);
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Summary;
			}
		}
	}
}
