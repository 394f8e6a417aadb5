/*
 * Event contract that identifies an order by its Guid only.
 */
using System;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IOrderDeleted : IDomainEvent
	{
		Guid OrderId { get; }
	}
}
