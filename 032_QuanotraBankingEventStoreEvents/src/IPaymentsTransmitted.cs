/*
 * Event contract carrying an array of IPaymentTransmissionInfo records, with no order Guid.
 */
using Quanotra.Banking.Model.Payment;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IPaymentsTransmitted : IDomainEvent
	{
		IPaymentTransmissionInfo[]	Payments
		{
			get;
		}
	}
}
