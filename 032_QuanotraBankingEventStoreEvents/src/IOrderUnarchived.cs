/*
 * Read-only event contract carrying an order Guid, payment string pairs, and a date.
 */
using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IOrderUnarchived : IDomainEvent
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
