/*
 * Wraps a NotSupported status element as an AHV-AVS result status; it adds no getters of its own
 * and accepts only the NotSupported tag.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class AhvAvsNotSupported : AhvAvsMinimalResultStatus, IResultNotSupported
	{
		public AhvAvsNotSupported(XElement element)
			: base(element)
		{
		}

		public AhvAvsNotSupported(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.NotSupported;
			}
		}
	}
}
