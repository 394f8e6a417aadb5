/*
 * Event contract carrying a whole IPaymentFileDefinition object through one getter.
 */
using Quanotra.Banking.Model.Payment;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IPaymentFileDefinitionCreated : IDomainEvent
	{
		IPaymentFileDefinition		Definition
		{
			get;
		}
	}
}
