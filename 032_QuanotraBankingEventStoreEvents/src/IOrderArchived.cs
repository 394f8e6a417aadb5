/*
 * Event contract with an order Guid, string-pair payment ids and a date.
 */
using System;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IOrderArchived : IDomainEvent
	{
		Guid OrderId { get; }

		Tuple<string, string>[] PaymentIds { get; }

		DateTime Date { get; }
	}
}
