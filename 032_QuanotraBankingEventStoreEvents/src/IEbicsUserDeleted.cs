/*
 * Event contract that identifies an Ebics entry by its Guid only.
 */
using System;

namespace Quanotra.Banking.EventStore.Events
{
    public interface IEbicsUserDeleted : IDomainEvent
	{
		Guid EbicsId { get; }
	}
}
