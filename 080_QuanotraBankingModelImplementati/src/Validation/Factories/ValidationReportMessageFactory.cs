/*
 * Builds a validation message from a field name, a code and optional additional information, which
 * is null when left out.
 */
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;

namespace Quanotra.Banking.Model.Implementation.Validation.Factories
{
    internal class ValidationReportMessageFactory : IValidationReportMessageFactory
    {
        public IValidationReportMessage Create(string fieldName, string code, string additionalInfo = null)
        {
            return new ValidationReportMessage(fieldName, code, additionalInfo);
        }
    }
}
