/*
 * Read-only event contract that pairs an order Guid with an array of payment string pairs.
 */
using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IOrderPaymentsAdded : IDomainEvent
	{
		Guid						OrderId
		{
			get;
		}
		
		Tuple<string, string>[]		PaymentIds
		{
			get;
		}
	}
}
