/*
 * Read-only event contract for a single payment, keyed by a string id. It carries the payment's
 * data and a dictionary of dynamic fields keyed by string.
 */
using Quanotra.Banking.Model.Dynamic;

using System;
using System.Collections.Generic;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IPaymentModified : IDomainEvent
	{
		string						PaymentId
		{
			get;
		}
		
		string						CustomIdentification
		{
			get;
		}

		DateTime					RequestedExecutionDate
		{
			get;
		}
		
		Guid						IbanAccountId
		{
			get;
		}
		
		/// <summary>
		/// Amount is nullable, while the execution date and the account Guid are not.
		/// </summary>
		decimal?					Amount
		{
			get;
		}
		
		string						Communication
		{
			get;
		}
		
		string						AccountingAccount
		{
			get;
		}
		
		string						CustomAccountingAccount
		{
			get;
		}
		
		Dictionary<string, IDynamicField>	Fields
		{
			get;
		}
	}
}
