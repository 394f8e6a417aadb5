/*
 * Declares a factory for IValidationReportFieldName from one level, a sequence of levels, or none
 * through Empty.
 */
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Validation.Factories;

public interface IValidationReportFieldNameFactory
{
    IValidationReportFieldName Create(string level);

    IValidationReportFieldName Create(IEnumerable<string> levels);

    IValidationReportFieldName Empty { get; }
}
