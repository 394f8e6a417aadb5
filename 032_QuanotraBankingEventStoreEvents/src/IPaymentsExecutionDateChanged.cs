/*
 * Event contract that pairs payment string pairs with a single requested execution date.
 */
using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IPaymentsExecutionDateChanged : IDomainEvent
	{
		Tuple<string, string>[]		PaymentIds
		{
			get;
		}
		DateTime					RequestedExecutionDate
		{
			get;
		}
	}
}
