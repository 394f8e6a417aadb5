/*
 * Abstract base of insurance domain states, adding only IInsuranceState to InstitutionState.
 */
using EdXml;
using System.Xml.Linq;
using Quanotra;

namespace Quanotra.Brirelio.Engine.Model
{
	public abstract class InsuranceState
		: InstitutionState, IInsuranceState
	{
		public InsuranceState(XElement element)
			: base(element)
		{
		}

		public InsuranceState(XElement element, BrirelioVersion version)
			: base(element, version)
		{
		}
	}
}
