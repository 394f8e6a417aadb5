/*
 * Has the same shape as the added event: an order Guid and payment string pairs.
 */
using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IOrderPaymentsRemoved : IDomainEvent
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
