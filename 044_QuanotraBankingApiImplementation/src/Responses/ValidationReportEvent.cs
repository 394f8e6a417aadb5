/*
 * A ValidationReport event that carries one validation report, stored as given by the constructor
 * and exposed through a read-only property.
 */
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.Api.Implementation.Responses
{
	internal sealed class ValidationReportEvent : Event
	{
		public ValidationReportEvent(IValidationReport validationReport) :
			base(EventTypes.ValidationReport)
		{
			this.ValidationReport = validationReport;
		}

		public IValidationReport ValidationReport { get; }
	}
}
