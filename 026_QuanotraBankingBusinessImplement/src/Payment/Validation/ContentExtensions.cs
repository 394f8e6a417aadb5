/*
 * Cross-field content rules for accounts, financial institutions and addresses, written as
 * extension methods. Each returns an empty report for a null element; otherwise it returns an
 * empty report or a report with a single error or warning message. Callers such as
 * CreditorAccountValidator supply the field name the message is filed under. Every method accepts
 * the config parameter, but none of them reads it.
 */
using System;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Business.Implementation.Utils;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Business.Utils;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;
using Quanotra.Banking.Business.Payment.Validation;

namespace Quanotra.Banking.Business.Implementation.Payment.Validation
{
    internal static class ContentExtensions
    {
        public static IValidationReport CheckIbanOrNumber(
            this IAccount? element,
            ValidationConfig config,
            IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            var messageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();
            // The error fires only when both Iban and Number are null, empty or whitespace. Having
            // either one passes, and having both also passes.
            if (element is not null && string.IsNullOrWhiteSpace(element.Iban) && string.IsNullOrWhiteSpace(element.Number))
            {
                return factory.CreateWithErrors(messageFactory.Create(name.ToString(), ValidationErrorCodes.AccountIbanXorNumber.ToString()));
            }
            return factory.Empty;
        }

        public static IValidationReport CheckQrIban(
            this IAccount? element,
            ValidationConfig config,
            IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            var messageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();
            // A blank IBAN is left to the existence checks. A non-blank IBAN must be recognised as
            // a QR-IBAN by the IbanUtils from the finance utils factory. If the factory returns
            // another type, the 'as' cast yields null and the call throws, and PaymentValidator
            // wraps that exception as a ValidationException.
            if (element is not null && !string.IsNullOrWhiteSpace(element.Iban) && !(InterfaceProvider.Provide<IFinanceUtilsFactory>().CreateIbanUtils() as IbanUtils)!.IsQrIban(element.Iban))
            {
                return factory.CreateWithErrors(messageFactory.Create(name.ToString(), ValidationErrorCodes.AccountQrIban.ToString()));
            }
            return factory.Empty;
        }

        public static IValidationReport CheckBankCodeOrBic(
            this IFinancialInstitution? element,
            ValidationConfig config,
            IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            var messageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();
            // At least one of Bic or BankCode must be non-blank; having both is accepted.
            if (element is not null && string.IsNullOrWhiteSpace(element.Bic) && string.IsNullOrWhiteSpace(element.BankCode))
            {
                return factory.CreateWithErrors(messageFactory.Create(name.ToString(), ValidationErrorCodes.FinancialInstitutionBankCodeOrBic.ToString()));
            }
            return factory.Empty;
        }

        public static IValidationReport CheckBankCodeType(this IFinancialInstitution? element, ValidationConfig config, IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            var messageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();
            if (element is not null)
            {
                // A bank code without a type is an error. A type without a code falls through to
                // the parse check below.
                if (!string.IsNullOrWhiteSpace(element.BankCode) && string.IsNullOrWhiteSpace(element.BankCodeType))
                {
                    return factory.CreateWithErrors(messageFactory.Create(name.ToString(), ValidationErrorCodes.FinancialInstitutionBankCodeType.ToString()));
                }
                try
                {
                    if (!string.IsNullOrWhiteSpace(element.BankCodeType))
                    {
                        // ToEnum is called only so that it can throw; its result is discarded. Any
                        // exception from parsing the type string reports the same error code as a
                        // missing type.
                        element.BankCodeType.ToEnum<BankCodeType>();
                    }
                }
                catch (Exception)
                {
                    return factory.CreateWithErrors(messageFactory.Create(name.ToString(), ValidationErrorCodes.FinancialInstitutionBankCodeType.ToString()));
                }
            }
            return factory.Empty;
        }

        public static IValidationReport CheckStreetOrBoxShouldExist(
            this IAddress? element,
            ValidationConfig config,
            IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            var messageFactory = InterfaceProvider.Provide<IValidationReportMessageFactory>();
            // A missing street and postal box give a warning rather than an error, so the report's
            // messages carry the warning code.
            if (element is not null && string.IsNullOrWhiteSpace(element.StreetName) && string.IsNullOrWhiteSpace(element.PostalBox))
            {
                return factory.CreateWithWarnings(messageFactory.Create(name.ToString(), ValidationWarningCodes.AddressStreetOrBoxShouldExist.ToString()));
            }
            return factory.Empty;
        }
    }
}
