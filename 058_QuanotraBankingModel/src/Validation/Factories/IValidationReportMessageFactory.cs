/*
 * Declares a factory for a validation message from field name, code and optional extra info.
 */
namespace Quanotra.Banking.Model.Validation.Factories;

public interface IValidationReportMessageFactory
{
    IValidationReportMessage Create(string fieldName, string code, string additionalInfo = null);
}
