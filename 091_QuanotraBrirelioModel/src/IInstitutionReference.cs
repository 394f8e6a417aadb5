/*
 * Receiver reference that is also an institution, adding a string InstitutionId.
 */
namespace Quanotra.Brirelio.Model
{
	public interface IInstitutionReference : IReceiverReference, IInstitution
	{
		string InstitutionId
		{
			get;
		}
	}
}
