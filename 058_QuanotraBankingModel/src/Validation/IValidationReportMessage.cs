/*
 * One validation message: the field name, a code and optional additional information.
 */
namespace Quanotra.Banking.Model.Validation;

public interface IValidationReportMessage
{
    string FieldName { get; }
    string AdditionalInfo { get; }
    string Code { get; }
}
