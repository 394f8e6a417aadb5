/*
 * Event contract that carries full notification objects rather than ids.
 */
using Quanotra.Banking.Model.Bvr;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IBvrsCreated : IDomainEvent
	{ 
		IBvrNotification[] Bvrs { get; }
	}
}
