/*
 * Event contract that carries the whole bank object rather than just its id.
 */
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IBankCreated : IDomainEvent
	{
		IBank Bank { get; }
	}
}
