/*
 * Event contract that pairs an Ebics Guid with a date.
 */
using System;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IEbicsSynchronized : IDomainEvent
	{
		Guid EbicsId { get; }

		DateTime Date { get; }

	}
}
