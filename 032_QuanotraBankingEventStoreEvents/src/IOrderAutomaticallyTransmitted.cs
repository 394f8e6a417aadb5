/*
 * Has the same shape as IOrderArchived: an order Guid, payment id pairs and a date.
 */
using System;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IOrderAutomaticallyTransmitted : IDomainEvent
	{
		Guid OrderId { get; }

		Tuple<string, string>[] PaymentIds { get; }

		DateTime Date { get; }
	}
}
