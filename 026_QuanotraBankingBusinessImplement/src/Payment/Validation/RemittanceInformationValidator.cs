/*
 * Validates a payment's remittance information according to the payment type carried in
 * ValidationConfig. Validate combines an existence check, a Swift format check and per-type
 * content checks into one report under the field name RemittanceInformation. The per-type rules
 * differ in which of reference number, creditor reference and accounting text must be present,
 * must be absent or are length-limited. Communication is capped at 140 characters for every type.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Implementation.Validation;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;

namespace Quanotra.Banking.Business.Implementation.Payment.Validation
{
    internal static class RemittanceInformationValidator
    {
        /// <summary>
        /// All three sub-reports are always computed. A null block is flagged only by
        /// ValidateExistance, and only for Isr, while ValidateOnNotNull returns an empty report for
        /// it.
        /// </summary>
        public static IValidationReport Validate(
            this IRemittanceInformation remittanceInformation,
            ValidationConfig config,
            IValidationReportFieldName parentName)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();
            // Every child field checked below is named under this name, so each finding points at
            // the exact sub-field.
            var fieldName = parentName.Add("RemittanceInformation");

            return factory.Create(
                remittanceInformation.ValidateExistance(config, fieldName),
                remittanceInformation.ValidateSwiftFormat(config, fieldName),
                remittanceInformation.ValidateOnNotNull(config, fieldName));
        }

        private static IValidationReport ValidateExistance(
            this IRemittanceInformation remittanceInformation,
            ValidationConfig config,
            IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();

            // Only ISR payments require the remittance block to be present; for every other type
            // a missing block yields an empty report.
            if (config.PaymentType == PaymentType.Isr)
            {
                return factory.Create(remittanceInformation.CheckDoesExist(name));
            }

            return factory.Empty;
        }

        private static IValidationReport ValidateOnNotNull(
            this IRemittanceInformation remittanceInformation,
            ValidationConfig config,
            IValidationReportFieldName name)
        {
            var factory = InterfaceProvider.Provide<IValidationReportFactory>();

            // A null block gives an empty report here for every type; for Isr the missing block is
            // reported by ValidateExistance instead.
            if (remittanceInformation != null)
            {
                switch (config.PaymentType)
                {
                    // ISR and QR-IBAN payments share one rule set: the reference number is
                    // mandatory, at most 100 characters and format-checked; communication is
                    // capped at 140 and accounting text at 35.
                    case PaymentType.DomesticQrIban:
                    case PaymentType.Isr:
                        return factory.Create(
                            remittanceInformation.ReferenceNumber.CheckDoesExist(name.Add(nameof(IRemittanceInformation.ReferenceNumber))),
                            remittanceInformation.ReferenceNumber.CheckMaxLength(100, name.Add(nameof(IRemittanceInformation.ReferenceNumber))),
                            remittanceInformation.ReferenceNumber.CheckReferenceNumberFormat(config, name.Add(nameof(IRemittanceInformation.ReferenceNumber))),
                            remittanceInformation.Communication.CheckMaxLength(140, name.Add(nameof(IRemittanceInformation.Communication))),
                            remittanceInformation.AccountingText.CheckMaxLength(35, name.Add(nameof(IRemittanceInformation.AccountingText))));
                    // SEPA payments carry a creditor reference instead, so reference number and
                    // accounting text must be absent.
                    case PaymentType.Sepa:
                        return factory.Create(
                            remittanceInformation.CreditorReference.CheckMaxLength(40, name.Add(nameof(IRemittanceInformation.CreditorReference))),
                            remittanceInformation.CreditorReference.CheckCreditorReferenceFormat(config, name.Add(nameof(IRemittanceInformation.CreditorReference))),
                            remittanceInformation.Communication.CheckMaxLength(140, name.Add(nameof(IRemittanceInformation.Communication))),
                            remittanceInformation.ReferenceNumber.CheckDoesNotExist(name.Add(nameof(IRemittanceInformation.ReferenceNumber))),
                            remittanceInformation.AccountingText.CheckDoesNotExist(name.Add(nameof(IRemittanceInformation.AccountingText))));
                    default:
                        // All other types: the reference number must be absent, and a creditor
                        // reference is optional but limited to 40 characters and format-checked.
                        // Accounting text is allowed up to 35 characters, unlike Sepa, where it
                        // must be absent.
                        return factory.Create(
                            remittanceInformation.ReferenceNumber.CheckDoesNotExist(name.Add(nameof(IRemittanceInformation.ReferenceNumber))),
                            remittanceInformation.Communication.CheckMaxLength(140, name.Add(nameof(IRemittanceInformation.Communication))),
                            remittanceInformation.CreditorReference.CheckMaxLength(40, name.Add(nameof(IRemittanceInformation.CreditorReference))),
                            remittanceInformation.CreditorReference.CheckCreditorReferenceFormat(config, name.Add(nameof(IRemittanceInformation.CreditorReference))),
                            remittanceInformation.AccountingText.CheckMaxLength(35, name.Add(nameof(IRemittanceInformation.AccountingText))));
                }
            }

            return factory.Empty;
        }
    }
}
