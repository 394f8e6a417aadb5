using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	/// <summary>
	/// Sickness-insurance reply, handled by the under-construction base; its root is the
	/// KtgAmc tag, and it is only reachable from version 4.0 on.
	/// </summary>
	public class KtgAmcSalaryResult : UnderConstructionSalaryResult, Quanotra.Brirelio.Model.IInsuranceSalaryResult, Quanotra.Brirelio.Model.IInstitutionSalaryResult
	{
		public KtgAmcSalaryResult(XElement element)
			: base(element)
		{
		}
		public KtgAmcSalaryResult(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public override DomainId DomainId
		{
			get { return DomainId.KtgAmc; }
		}

		// The specific allowed XML tags for subclasses.

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.KtgAmc; }
		}
	}
}
