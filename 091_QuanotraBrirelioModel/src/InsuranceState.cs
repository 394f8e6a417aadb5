/*
 * Base for insurance-domain institutions; JobState.Insurances gathers the six subclasses that
 * derive from it.
 */
using System.Xml.Linq;

namespace Quanotra.Brirelio.Model
{
	public abstract class InsuranceState : InstitutionState, IInsuranceState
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
