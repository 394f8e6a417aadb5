/*
 * Abstract BvgLpp status whose root may be the completion-missing, processing or success data
 * block, optionally holding an institution child.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public abstract class BvgLppMinimalResultStatus : ResultStatus
	{
		public BvgLppMinimalResultStatus(XElement element)
			: base (element)
		{
		}

		public BvgLppMinimalResultStatus(XElement element, BrirelioVersion version)
			: base (element, version)
		{
		}

		public BvgLppInstance Institution
		{
			get
			{
				// Null without that child; otherwise each read returns a new BvgLppInstance
				// carrying this block's version.
				var element = this.Element (SdcTag.DataBlockOwisInstutution);

				if (element != null)
				{
					return new BvgLppInstance (element, this.Version);
				}

				return null;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.DataBlockAckasCompletionIsMissing;
				yield return SdcTag.DataBlockAckasProcessing;
				yield return SdcTag.DataBlockAckasSuccess;
			}
		}
	}
}
