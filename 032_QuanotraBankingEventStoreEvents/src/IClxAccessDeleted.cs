/*
 * Event contract that identifies an access by its Guid only.
 */
using System;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IClxAccessDeleted : IDomainEvent
	{
		Guid AccessId { get; }
	}
}
