/*
 * Reports whether a value counts as present, meaning it is non-null and its ToString() result is
 * not null, empty or whitespace. The Does/DoesNot pair turns a failed check into an error report,
 * and the Should/ShouldNot pair turns it into a warning report. Each report is tagged with the
 * field name and a code from ValidationErrorCodes or ValidationWarningCodes, and a passing check
 * returns the factory's Empty report. Both factories are fetched from InterfaceProvider on every
 * call, so whatever the provider returns at that moment is used.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Model.Validation.Factories;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Business.Payment.Validation;


namespace Quanotra.Banking.Business.Implementation.Payment.Validation
{
    internal static class ExistanceExtensions
    {
        public static IValidationReport CheckDoesExist(this object element, ValidationConfig config, IValidationReportFieldName name)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();
            var messageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();

            // Whitespace text counts as missing, so a string of "  " fails here. An int 0 passes
            // because its ToString() is "0".
            if (element == null || string.IsNullOrWhiteSpace(element.ToString()))
            {
                return validationReportFactory.CreateWithErrors(messageFactory.Create(name.ToString(), ValidationErrorCodes.DoesNotExist.ToString()));
            }
            return validationReportFactory.Empty;
        }

        public static IValidationReport CheckDoesNotExist(this object element, ValidationConfig config, IValidationReportFieldName name)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();
            var messageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();
            // This condition is the exact negation of the presence test in CheckDoesExist, so any
            // value fails exactly one of the two checks.
            if (element != null && !string.IsNullOrWhiteSpace(element.ToString()))
            {
                return validationReportFactory.CreateWithErrors(messageFactory.Create(name.ToString(), ValidationErrorCodes.DoesExist.ToString()));
            }
            return validationReportFactory.Empty;
        }

        public static IValidationReport CheckShouldExist(this object element, ValidationConfig config, IValidationReportFieldName name)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();
            var messageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();
            // Same presence rule as CheckDoesExist, but the report carries a warning code instead
            // of an error, so the value is flagged without counting as an error.
            if (element == null || string.IsNullOrWhiteSpace(element.ToString()))
            {
                return validationReportFactory.CreateWithWarnings(messageFactory.Create(name.ToString(), ValidationWarningCodes.ShouldExist.ToString()));
            }
            return validationReportFactory.Empty;
        }

        public static IValidationReport CheckShouldNotExist(this object element, ValidationConfig config, IValidationReportFieldName name)
        {
            var validationReportFactory = InterfaceProvider.Provide<IValidationReportFactory>();
            var messageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();
            // Same test as CheckDoesNotExist; a present value yields a ShouldNotExist warning
            // rather than an error.
            if (element != null && !string.IsNullOrWhiteSpace(element.ToString()))
            {
                return validationReportFactory.CreateWithWarnings(messageFactory.Create(name.ToString(), ValidationWarningCodes.ShouldNotExist.ToString()));
            }
            return validationReportFactory.Empty;
        }
    }
}
