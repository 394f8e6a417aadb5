/*
 * Wraps a Processing status element for AHV-AVS and adds the expected availability date.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class AhvAvsProcessing : AhvAvsMinimalResultStatus, IResultProcessing
	{
		public AhvAvsProcessing(XElement element)
			: base(element)
		{
		}

		public AhvAvsProcessing(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public DateTime? ExpectedAvailability
		{
			get
			{
				// Returns null when ExpectedAvailability is absent; text that is not an XML date
				// throws FormatException.
				return (DateTime?) Element (SdcTag.ExpectedAvailability);
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Processing;
			}
		}
	}
}
