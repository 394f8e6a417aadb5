/*
 * Insurance state for the AhvAvs domain: the fixed DomainId feeds the ReceiverId and, from 4.0.3
 * on, makes InstitutionState.CreateIdentification build an AhvAvsIdentification; only an Ahv10
 * root is allowed.
 */
using Quanotra.Brirelio;
using Quanotra;
using EdXml;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	public sealed class AhvAvsState
		: InsuranceState
	{
		public AhvAvsState(XElement element)
			: base(element)
		{
		}

		public AhvAvsState(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public override DomainId DomainId
		{
			get { return DomainId.AhvAvs;  }
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.Ahv10;
			}
		}
	}
}
