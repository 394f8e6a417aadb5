/*
 * Immutable message with a field name, a code and additional info; the field name is a plain
 * string, and ValidationReport compares and groups messages by these values.
 */
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.Model.Implementation.Validation
{
    internal class ValidationReportMessage
        : IValidationReportMessage
    {
        public ValidationReportMessage(string fieldName, string code, string additionalInfo)
        {
            this.FieldName = fieldName;
            this.AdditionalInfo = additionalInfo;
            this.Code = code;
        }

        public string FieldName
        {
            get;
        }

        public string AdditionalInfo
        {
            get;
        }

        public string Code
        {
            get;
        }
    }
}
