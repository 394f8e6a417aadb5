/*
 * Wraps a TaxAtSource receiver element. It derives from InstitutionState directly, so JobState
 * lists it among Institutions only from V4 on and never among Insurances.
 */
using System.Xml.Linq;
using System.Collections.Generic;

namespace Quanotra.Brirelio.Model
{
	public sealed class TaxAtSourceState : InstitutionState
	{
		public TaxAtSourceState(XElement element)
			: base(element)
		{
		}

		public TaxAtSourceState(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.TaxAtSource;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.TaxAtSource;
			}
		}
	}
}
