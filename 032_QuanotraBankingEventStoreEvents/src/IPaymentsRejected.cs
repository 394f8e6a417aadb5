/*
 * Event contract carrying an order Guid, IPaymentInfo records for the payments, and the file names
 * as an IEnumerable.
 */
using Quanotra.Banking.Model.Payment;

using System;
using System.Collections.Generic;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IPaymentsRejected : IDomainEvent
	{
		Guid						OrderId
		{
			get;
		}
		
		IPaymentInfo[]				Payments
		{
			get;
		}
		
		IEnumerable<string>			FileNames
		{
			get;
		}
	}
}
