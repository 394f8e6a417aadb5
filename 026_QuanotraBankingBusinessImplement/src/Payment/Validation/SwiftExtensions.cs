/*
 * Checks that the text fields of addresses, financial institutions, accounts and remittance
 * information contain only what SwiftUtils accepts. Each object gets one merged report with a
 * message per offending field, and null objects or blank fields give empty reports. Unstructured
 * address text has its line breaks rewritten to letters first, so multi-line text is judged by its
 * other characters.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;
using Quanotra.Banking.Business.Payment.Validation;

namespace Quanotra.Banking.Business.Implementation.Payment.Validation
{
    internal static class SwiftExtensions
    {
        public static IValidationReport CheckSwiftFormat(this string? element, ValidationConfig config, IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            var messageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();
            // A new SwiftUtils is created for each non-blank field; null, empty and
            // whitespace-only values are skipped.
            if (!string.IsNullOrWhiteSpace(element) && !new SwiftUtils().IsValid(element))
            {
                return factory.CreateWithErrors(messageFactory.Create(name.ToString(), ValidationErrorCodes.SwiftFormat.ToString()));
            }
            return factory.Empty;
        }

        public static IValidationReport ValidateSwiftFormat(this IAddress? address, ValidationConfig config, IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            if (address is not null)
            {
                // Line feeds become 'n' and carriage returns 'r' before checking, so a line break
                // never produces a SWIFT error by itself. For example, "Main St\r\nBox 5" is
                // checked as "Main StrnBox 5".
                var unstructured = NewMethod(address);
                return factory.Create(
                    address.StreetName.CheckSwiftFormat(config, name.Add(nameof(IAddress.StreetName))),
                    address.BuildingNumber.CheckSwiftFormat(config, name.Add(nameof(IAddress.BuildingNumber))),
                    address.PostalBox.CheckSwiftFormat(config, name.Add(nameof(IAddress.PostalBox))),
                    address.Postcode.CheckSwiftFormat(config, name.Add(nameof(IAddress.Postcode))),
                    address.TownName.CheckSwiftFormat(config, name.Add(nameof(IAddress.TownName))),
                    address.Country.CheckSwiftFormat(config, name.Add(nameof(IAddress.Country))),
                    unstructured.CheckSwiftFormat(config, name.Add(nameof(IAddress.Unstructured))));
            }
            return factory.Empty;
        }

        public static IValidationReport ValidateSwiftFormat(this IFinancialInstitution? financialInstitution, ValidationConfig config, IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            if (financialInstitution is not null)
            {
                // An institution without an address passes null here, which the check treats as
                // blank. Otherwise the institution's unstructured address text is checked twice:
                // once through the nested address check under Address.Unstructured, and once
                // directly under Unstructured. An invalid character in it therefore yields two
                // messages.
                var unstructured = NewMethod(financialInstitution.Address);
                return factory.Create(
                    financialInstitution.Bic.CheckSwiftFormat(config, name.Add(nameof(IFinancialInstitution.Bic))),
                    financialInstitution.BankCode.CheckSwiftFormat(config, name.Add(nameof(IFinancialInstitution.BankCode))),
                    financialInstitution.BankCodeType.CheckSwiftFormat(config, name.Add(nameof(IFinancialInstitution.BankCodeType))),
                    financialInstitution.Name.CheckSwiftFormat(config, name.Add(nameof(IFinancialInstitution.Name))),
                    financialInstitution.Address.ValidateSwiftFormat(config, name.Add(nameof(IFinancialInstitution.Address))),
                    unstructured.CheckSwiftFormat(config, name.Add(nameof(IAddress.Unstructured))));
            }
            return factory.Empty;
        }

        public static IValidationReport ValidateSwiftFormat(
            this IAccount? account,
            ValidationConfig config,
            IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            if (account is not null)
            {
                // The IBAN and number are checked exactly as given, without the line-break
                // substitution applied to unstructured address text.
                return factory.Create(account.Iban.CheckSwiftFormat(config, name.Add(nameof(IAccount.Iban))), account.Number.CheckSwiftFormat(config, name.Add(nameof(IAccount.Number))));
            }
            return factory.Empty;
        }

        public static IValidationReport ValidateSwiftFormat(
            this IRemittanceInformation? remittanceInformation,
            ValidationConfig config,
            IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            if (remittanceInformation is not null)
            {
                // Communication, creditor reference and reference number are checked as entered.
                // Line breaks in the communication are not rewritten, so any line break in it is
                // judged by SwiftUtils directly.
                return factory.Create(
                    remittanceInformation.Communication.CheckSwiftFormat(config, name.Add(nameof(IRemittanceInformation.Communication))),
                    remittanceInformation.CreditorReference.CheckSwiftFormat(config, name.Add(nameof(IRemittanceInformation.CreditorReference))),
                    remittanceInformation.ReferenceNumber.CheckSwiftFormat(config, name.Add(nameof(IRemittanceInformation.ReferenceNumber))));
            }
            return factory.Empty;
        }

        /// <summary>
        /// Null flows through every step: a null address or null Unstructured returns null, which
        /// CheckSwiftFormat skips as blank.
        /// </summary>
        private static string? NewMethod(IAddress? address) => address?.Unstructured?.Replace("\n", "n")?.Replace("\r", "r");
    }
}
