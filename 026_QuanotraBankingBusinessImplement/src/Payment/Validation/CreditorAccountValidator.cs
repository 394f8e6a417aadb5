/*
 * Validates the creditor account for a payment. The payment type decides whether an account must
 * or must not be present. The IBAN and number are checked for SWIFT characters, and a present
 * account also gets type-specific rules and an IBAN format check. All sub-reports are filed under
 * the field name "Account" and merged by the factory.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Implementation.Validation;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;

namespace Quanotra.Banking.Business.Implementation.Payment.Validation
{
    internal static class CreditorAccountValidator
    {
        public static IValidationReport ValidateAsCreditor(this IAccount? account, ValidationConfig config, IValidationReportFieldName parentName)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            var name = parentName.Add("Account");
            // The three reports are computed independently. A cheque that carries an account
            // therefore still has its SWIFT and IBAN format results reported alongside the
            // existence result.
            return factory.Create(account.ValidateExistance(config, name), account.ValidateSwiftFormat(config, name), account.ValidateOnNotNull(config, name));
        }

        private static IValidationReport ValidateExistance(this IAccount? account, ValidationConfig config, IValidationReportFieldName name)
        {
            switch (config.PaymentType)
            {
                case PaymentType.Cheque:
                case PaymentType.DomesticPostalOrder:
                    // Cheques and domestic postal orders use CheckDoesNotExist. All other payment
                    // types fall through to CheckDoesExist.
                    return ExistanceExtensions.CheckDoesNotExist(account, config, name);

                default:
                    return ExistanceExtensions.CheckDoesExist(account, config, name);
            }
        }

        private static IValidationReport ValidateOnNotNull(this IAccount? account, ValidationConfig config, IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            if (account is not null)
            {
                // The IBAN format check runs for every payment type. This includes Isr and
                // PostalIs, where ValidateOnType separately checks that no IBAN exists.
                return factory.Create(account.ValidateOnType(config, name), account.Iban.CheckIbanFormat(config, name.Add(nameof(account.Iban))));
            }
            return factory.Empty;
        }

        private static IValidationReport ValidateOnType(this IAccount account, ValidationConfig config, IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            switch (config.PaymentType)
            {
                case PaymentType.Isr:
                case PaymentType.PostalIs:
                    // Isr and PostalIs accounts are identified by postal account number. The IBAN
                    // is checked for non-existence, and the number is checked for existence and
                    // for postal account format.
                    return factory.Create(
                        account.Iban.CheckDoesNotExist(name.Add(nameof(account.Iban))),
                        account.Number.CheckDoesExist(name.Add(nameof(account.Number))),
                        account.Number.CheckPostalAccountFormat(config, name.Add(nameof(account.Number))));

                case PaymentType.Domestic:
                case PaymentType.DomesticForeignCurrency:
                case PaymentType.BankIs:
                case PaymentType.International:
                    // These types accept either an IBAN or a number, using the rule in
                    // ContentExtensions.
                    return account.CheckIbanOrNumber(config, name);

                case PaymentType.Sepa:
                    return factory.Create(account.Iban.CheckDoesExist(name.Add(nameof(account.Iban))));

                case PaymentType.DomesticQrIban:
                    // Both messages are filed under Account.Iban. The QR-IBAN check skips a blank
                    // IBAN, which leaves reporting it to the existence check.
                    return factory.Create(account.Iban.CheckDoesExist(name.Add(nameof(account.Iban))), account.CheckQrIban(config, name.Add(nameof(account.Iban))));

                // Types not listed, including Cheque and DomesticPostalOrder, get no type-specific
                // rules.
                default:
                    return factory.Empty;
            }
        }
    }
}
