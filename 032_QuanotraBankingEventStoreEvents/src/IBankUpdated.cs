/*
 * Event contract that carries the whole bank object, with the same shape as IBankCreated.
 */
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IBankUpdated : IDomainEvent
	{
		IBank Bank { get; }
	}
}
