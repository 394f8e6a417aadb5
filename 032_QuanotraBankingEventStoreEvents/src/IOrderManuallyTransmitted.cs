/*
 * Read-only event contract carrying an order Guid, an array of string pairs for payments, and a
 * date.
 */
using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IOrderManuallyTransmitted : IDomainEvent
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
