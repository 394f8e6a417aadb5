/*
 * Event contract carrying an array of complete IAtomicPayment objects.
 */
using Quanotra.Banking.Model.Payment;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IPaymentsCreated : IDomainEvent
	{
		IAtomicPayment[]			Payments
		{
			get;
		}
	}
}
