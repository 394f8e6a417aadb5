/*
 * Carries an order Guid, its payment string pairs, and a date, all through getters only.
 */
using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IOrderUntransmitted : IDomainEvent
	{
		Guid						OrderId
		{
			get;
		}
		
		
		Tuple<string, string>[]		PaymentIds
		{
			get;
		}
		
		DateTime					Date
		{
			get;
		}
	}
}
