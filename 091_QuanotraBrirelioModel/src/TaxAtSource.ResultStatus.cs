

/*
 * Status wrappers for the TaxAtSource receiver, built like the BvgLpp ones. The abstract base adds
 * the Institution child as a TaxAtSourceInstance and accepts any of the three status tags, while
 * the CompletionReleaseIsMissing subclass narrows the accepted root to its own tag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class TaxAtSourceMinimalResultStatus : ResultStatus
	{
		public TaxAtSourceMinimalResultStatus(XElement element)
			: base(element)
		{
		}
		public TaxAtSourceMinimalResultStatus(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		// child elements:

		public TaxAtSourceInstance Institution
		{
			// Null when there is no Institution child; otherwise a fresh wrapper carrying this
			// object's version.
			get { XElement e = this.Element(SdcTag.Institution); return (e == null) ? null : new TaxAtSourceInstance(e, this.Version); }
		}

		// The specific allowed XML tags for subclasses.

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.CompletionReleaseIsMissing;
				yield return SdcTag.Processing;
				yield return SdcTag.Success;
			}
		}
	}

	public class TaxAtSourceCompletionReleaseIsMissing : TaxAtSourceMinimalResultStatus, ICompletionReleaseIsMissing
	{
		public TaxAtSourceCompletionReleaseIsMissing(XElement element)
			: base(element)
		{
		}
		public TaxAtSourceCompletionReleaseIsMissing(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.CompletionReleaseIsMissing; }
		}
	}
}
