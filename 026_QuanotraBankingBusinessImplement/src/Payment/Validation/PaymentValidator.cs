/*
 * Entry point for validating one payment. It first guards the identification, then builds a
 * ValidationConfig from the user config and payment type. It merges the reports of the creditor,
 * charge bearer, execution date, amount, currency, accounting account and remittance information
 * checks under the root field name "Payment".
 */
using System;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Business.Exceptions;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Business.Payment.Validation;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using Quanotra.Banking.Model.Validation.Factories;

namespace Quanotra.Banking.Business.Implementation.Payment.Validation
{
    internal sealed class PaymentValidator : IPaymentValidator
    {
        public IValidationReport Validate(IUserConfig config, PaymentType paymentType, IAtomicPayment payment, string iban, IIbanAccountingPlan ibanPlan, bool reconciliationEnabled)
        {
            // This check sits outside the try block. A null, empty or over-35-character
            // identification therefore surfaces as an XmlValidationException, not as a report and
            // not wrapped in a ValidationException.
            if (string.IsNullOrEmpty(payment.Identification) || payment.Identification.Length > 35)
            {
                throw new XmlValidationException("The payment identification is invalid (bigger than 35 chars, null or empty)");
            }
            try
            {
                var valConfig = new ValidationConfig(config, paymentType);
                var name = InterfaceProvider.Provide<IValidationReportFieldNameFactory>().Create(nameof(Payment));
                return InterfaceProvider.Provide<IValidationReportFactory>().Create(
                    payment.Creditor.ValidateAsCreditor(valConfig, name),
                    payment.ChargeBearer.Validate(valConfig, name),
                    payment.ValidateExecutionDate(valConfig, iban, ibanPlan, name),
                    payment.Amount.Validate(valConfig, name),
                    payment.Currency.ValidateAsCurrency(valConfig, name),
                    payment.ValidateAccountingAccount(valConfig, iban, ibanPlan, reconciliationEnabled, name),
                    RemittanceInformationValidator.Validate(payment.RemittanceInformation, valConfig, name));
            }
            catch (Exception exception)
            {
                // Any exception raised while building the config or running the sub-validators is
                // wrapped. This includes failures such as the QR-IBAN helper's cast. Callers see a
                // single ValidationException type with the original exception as inner exception.
                throw new ValidationException("An error has occurred during the payment validation", exception);
            }
        }
    }
}
