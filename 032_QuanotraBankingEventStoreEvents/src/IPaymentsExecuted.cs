/*
 * Event contract carrying an order Guid, an IPaymentExecutionInfo record for each payment, and the
 * file names as an IEnumerable.
 */
using Quanotra.Banking.Model.Payment;

using System;
using System.Collections.Generic;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IPaymentsExecuted : IDomainEvent
	{
		Guid						OrderId
		{
			get;
		}
		
		IPaymentExecutionInfo[]		Payments
		{
			get;
		}
		
		IEnumerable<string>			FileNames
		{
			get;
		}
	}
}
