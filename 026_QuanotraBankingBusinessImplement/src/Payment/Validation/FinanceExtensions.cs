/*
 * Format checks for IBANs, postal account numbers, BICs, bank codes, creditor references and
 * reference numbers. Each wrapper pairs a freshly created checker from the Utils namespace with
 * its own error code and delegates to one shared routine. Blank values are never reported here, so
 * presence must be enforced by separate existence checks such as those in
 * CreditorAccountValidator.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;
using Quanotra.Banking.Business.Payment.Validation;

namespace Quanotra.Banking.Business.Implementation.Payment.Validation
{
    internal static class FinanceExtensions
    {
        public static IValidationReport CheckIbanFormat(this string? element, ValidationConfig config, IValidationReportFieldName name) =>
            CheckFormat(new IbanUtils(), element, ValidationErrorCodes.IbanFormat, config, name);

        public static IValidationReport CheckPostalAccountFormat(this string? element, ValidationConfig config, IValidationReportFieldName name) =>
            CheckFormat(new PostalAccountUtils(), element, ValidationErrorCodes.PostalAccountFormat, config, name);

        public static IValidationReport CheckBicFormat(
            this string? element,
            ValidationConfig config,
            IValidationReportFieldName name) => CheckFormat(new BicUtils(), element, ValidationErrorCodes.BicFormat, config, name);

        public static IValidationReport CheckBankCodeFormat(this string? element, ValidationConfig config, IValidationReportFieldName name) =>
            CheckFormat(new BankCodeUtils(), element, ValidationErrorCodes.BankCodeFormat, config, name);

        public static IValidationReport CheckCreditorReferenceFormat(this string? element, ValidationConfig config, IValidationReportFieldName name) =>
            CheckFormat(new CreditorReferenceUtils(), element, ValidationErrorCodes.CreditorReferenceFormat, config, name);

        public static IValidationReport CheckReferenceNumberFormat(this string? element, ValidationConfig config, IValidationReportFieldName name) =>
            CheckFormat(new ReferenceNumberUtils(), element, ValidationErrorCodes.ReferenceNumberFormat, config, name);

        /// <summary>
        /// Any FinanceUtils subclass can be passed in, so a new format needs only a checker type,
        /// an error code and a one-line wrapper. The config is accepted but never handed to the
        /// checker.
        /// </summary>
        private static IValidationReport CheckFormat(FinanceUtils checker, string? element, ValidationErrorCodes errorCode, ValidationConfig config, IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            var messageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();
            // Whitespace-only input counts as blank and skips IsValid. For example, an IBAN of "
            // " yields an empty report. A non-blank value that fails IsValid yields one error with
            // the given code under the given name.
            if (!string.IsNullOrWhiteSpace(element) && !checker.IsValid(element))
            {
                return factory.CreateWithErrors(messageFactory.Create(name.ToString(), errorCode.ToString()));
            }
            return factory.Empty;
        }
    }
}
