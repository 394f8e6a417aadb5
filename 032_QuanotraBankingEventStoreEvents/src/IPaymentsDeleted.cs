/*
 * Event contract carrying only payment string pairs, with no order Guid.
 */
using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IPaymentsDeleted : IDomainEvent
	{
		Tuple<string, string>[]		PaymentIds
		{
			get;
		}
	}
}
