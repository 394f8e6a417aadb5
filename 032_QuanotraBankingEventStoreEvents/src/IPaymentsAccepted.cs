/*
 * Event contract carrying an order Guid, payment string pairs, and the file names as an
 * IEnumerable.
 */
using System;
using System.Collections.Generic;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IPaymentsAccepted : IDomainEvent
	{
		Guid						OrderId
		{
			get;
		}
		
		Tuple<string, string>[]		PaymentIds
		{
			get;
		}
		
		IEnumerable<string>			FileNames
		{
			get;
		}
	}
}
