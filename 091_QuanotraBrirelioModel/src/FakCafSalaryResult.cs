/*
 * Wraps the FakCaf receiver entry of a salary result, reporting DomainId.FakCaf and accepting only
 * the FakCaf root tag, with status handling inherited from UnderConstructionSalaryResult.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public class FakCafSalaryResult : UnderConstructionSalaryResult, Quanotra.Brirelio.Model.IInsuranceSalaryResult, Quanotra.Brirelio.Model.IInstitutionSalaryResult
	{
		public FakCafSalaryResult(XElement element)
			: base(element)
		{
		}
		public FakCafSalaryResult(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}

		public override DomainId DomainId
		{
			get { return DomainId.FakCaf; }
		}

		protected override IEnumerable<SdcTag> AllowedSdcRootTags
		{
			get { yield return SdcTag.FakCaf; }
		}
	}
}
