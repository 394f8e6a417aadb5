/*
 * Identification contract whose Institution property, declared with new, is typed IBvgLppConsumer.
 */
namespace Quanotra.Brirelio.Model
{
	public interface IBvgLppIdentification : IInsuranceIdentification, IInstitutionIdentification, IReceiverIdentification
	{
		new IBvgLppConsumer Institution
		{
			get;
		}
	}
}
