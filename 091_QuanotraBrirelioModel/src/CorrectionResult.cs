/*
 * Read-only view of a Correction element that holds either a reversal result or an
 * AwaitCorrectionFromCompany branch. Each branch is wrapped with this model's version.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class CorrectionResult : SdModel
	{
		public CorrectionResult(XElement element) : base(element)
		{
		}

		public CorrectionResult(XElement element, BrirelioVersion version) : base(element, version)
		{
		}

		public ReversalResult Reversal {
			get 
			{
				// The as-cast gives null for a missing child, so each branch property returns null
				// instead of throwing; a caller tells the branches apart by checking which one is
				// non-null.
				var element = Element (SdTag.Reversal) as XElement;
				if (element != null)
					return new ReversalResult (element, Version);
				return null;
			}
		}

		public AwaitCorrectionFromCompany AwaitCorrectionFromCompany {
			get 
			{
				var element = Element (SdTag.AwaitCorrectionFromCompany) as XElement;
				if (element != null)
					return new AwaitCorrectionFromCompany (element, Version);
				return null;
			}
		}

		protected override IEnumerable<SdTag> AllowedSdRootTags
		{
			get { yield return SdTag.Correction;}
		}
	}
}
