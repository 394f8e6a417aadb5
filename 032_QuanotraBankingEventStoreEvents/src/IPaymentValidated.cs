/*
 * Event contract that links a payment's string id to an IValidationReport. Its order Guid is
 * nullable, so it may be absent.
 */
using Quanotra.Banking.Model.Validation;

using System;


namespace Quanotra.Banking.EventStore.Events
{
	public interface IPaymentValidated : IDomainEvent
	{
		string						PaymentId
		{
			get;
		}
		string						CustomIdentification
		{
			get;
		}
		Guid?						OrderId
		{
			get;
		}
		IValidationReport			Validation
		{
			get;
		}
	}
}
