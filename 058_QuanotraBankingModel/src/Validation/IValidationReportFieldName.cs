/*
 * A field name built level by level with Add and Index, then rendered by ToString.
 */
namespace Quanotra.Banking.Model.Validation;

public interface IValidationReportFieldName
{
    IValidationReportFieldName Add(string level);
    IValidationReportFieldName Index(int index);

    string ToString();
}
