using Quanotra.Brirelio;
using Quanotra;
using EdXml;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Engine.Model
{
	/// <summary>
	/// Receiver state for the family allowance domain.
	/// </summary>
	public sealed class FakCafState
		: InsuranceState
	{
		public FakCafState(XElement element)
			: base(element)
		{
		}

		public FakCafState(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		/// <summary>
		/// Fixed domain; from 4.0.3 on it maps to a FakCaf identification.
		/// </summary>
		public override DomainId DomainId
		{
			get { return DomainId.FakCaf; }
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.FakCaf;
			}
		}
	}
}
