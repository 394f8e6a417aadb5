/*
 * Carries the full IPaymentFileDefinition and has the same shape as the creation event.
 */
using Quanotra.Banking.Model.Payment;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IPaymentFileDefinitionUpdated : IDomainEvent
	{
		IPaymentFileDefinition		Definition
		{
			get;
		}
	}
}
