/*
 * Declares the ways to build an IValidationReport: empty, from warnings only, from errors only,
 * from both lists, or by combining several reports. It also offers an Empty property and inherits
 * IJsonSerializable<IValidationReport>.
 */
using System.Collections.Generic;
using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Validation.Factories;

public interface IValidationReportFactory : IJsonSerializable<IValidationReport>
{
    IValidationReport Create();

    IValidationReport CreateWithWarnings(params IValidationReportMessage[] warnings);

    IValidationReport CreateWithErrors(params IValidationReportMessage[] errors);

    IValidationReport Create(params IValidationReport[] reports);

    IValidationReport Create(
        IEnumerable<IValidationReportMessage> warnings,
        IEnumerable<IValidationReportMessage> errors
    );

    IValidationReport Empty { get; }
}
