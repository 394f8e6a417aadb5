/*
 * Event contract that pairs a string BvrId with a validation report.
 */
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.EventStore.Events
{
	public interface IBvrValidated : IDomainEvent
	{
		string BvrId { get; }
		IValidationReport Report { get; }
	}
}
