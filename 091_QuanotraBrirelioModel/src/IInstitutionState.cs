/*
 * Institution receiver state that builds an identification from an Institutions collection or one
 * institution.
 */
namespace Quanotra.Brirelio.Model
{
	public interface IInstitutionState : IReceiverState, IInstitution
	{
		IInstitutionIdentification CreateIdentification(Institutions institutions);

		IInstitutionIdentification CreateIdentification(IInstitution institution);
	}
}
