/*
 * Event contract that pairs an account Guid with its validation report.
 */
using System;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IBvrAccountValidated : IDomainEvent
    {
		Guid AccountId { get; }
		IValidationReport Report { get; }
	}
}
