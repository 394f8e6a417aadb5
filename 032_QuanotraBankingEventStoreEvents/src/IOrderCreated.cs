/*
 * Event contract that carries the whole order info object.
 */
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IOrderCreated : IDomainEvent
	{
		IOrderInfo Info { get; }
	}
}
