/*
 * Builds validation reports for a field through factories obtained from InterfaceProvider.
 * WithError and WithWarning each wrap one message built from the field name's string form, the
 * code's string form and optional extra text. Empty returns the factory's empty report and does
 * not use the name.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;

namespace Quanotra.Banking.Business.Implementation.Validation
{
    internal static class ValidationExtensions
    {
        public static IValidationReport WithError(
            this IValidationReportFieldName name,
            object code,
            string? additionalInfo = null)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            var reportMessageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();

            // The code parameter is an object, so an enum value is passed as its ToString text,
            // normally its member name.
            return factory.CreateWithErrors(
                reportMessageFactory.Create(name.ToString(), code.ToString()!, additionalInfo));
        }

        public static IValidationReport WithWarning(
            this IValidationReportFieldName name,
            object code,
            string? additionalInfo = null)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            var reportMessageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();

            return factory.CreateWithWarnings(
                reportMessageFactory.Create(name.ToString(), code.ToString()!, additionalInfo));
        }

        public static IValidationReport Empty(this IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();

            // The name is unused; taking it only lets callers write name.Empty() alongside
            // WithError and WithWarning.
            return factory.Empty;
        }
    }
}
