using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Two-way case. It wraps an AhvAvs element, the same root tag that
	/// AhvAvsSalaryResult accepts.
	/// </summary>
	public class AhvAvsReference : InstitutionReference, IInsuranceReference
	{
		public AhvAvsReference(XElement element)
			: base(element)
		{
		}

		public AhvAvsReference(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public override DomainId DomainId
		{
			get
			{
				return DomainId.AhvAvs;
			}
		}

		public override bool IsTwoWayCase
		{
			get
			{
				return true;
			}
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get
			{
				yield return SdcTag.AhvAvs;
			}
		}
	}
}
