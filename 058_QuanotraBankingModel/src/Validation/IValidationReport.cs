/*
 * Holds warning and error messages in separate sequences. IsEqual compares two reports, and Merge
 * combines one with another into a report.
 */
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Validation;

public interface IValidationReport
{
    bool IsEqual(IValidationReport report);
    IValidationReport Merge(IValidationReport report);

    IEnumerable<IValidationReportMessage> Warnings { get; }
    IEnumerable<IValidationReportMessage> Errors { get; }
}
