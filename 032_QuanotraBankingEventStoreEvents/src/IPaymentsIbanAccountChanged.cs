/*
 * Event contract that gives the payment string pairs one IBAN account Guid and an
 * accounting-account string.
 */
using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IPaymentsIbanAccountChanged : IDomainEvent
	{
		Tuple<string, string>[]		PaymentIds
		{
			get;
		}
		
		Guid						IbanAccountId
		{
			get;
		}
		
		string						AccountingAccount
		{
			get;
		}
	}
}
