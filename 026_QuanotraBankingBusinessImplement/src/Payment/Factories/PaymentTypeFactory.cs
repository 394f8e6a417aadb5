/*
 * Rebuilds a generic atomic payment as a type-specific payment. It picks the factory registered
 * for the given PaymentType and copies the payment's fields into that factory's parameters. The
 * cases differ in the creditor shape they pass: either the whole party, or name, address and
 * account number separately, or name and address only. They also differ in which reference they
 * pass, ReferenceNumber or CreditorReference, and in whether currency and charge bearer are passed
 * at all. A type without a case gets the input payment back unchanged.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Business.Payment.Factories;
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Business.Implementation.Payment.Factories
{
    internal class PaymentTypeFactory : IPaymentTypeFactory
    {
        #region - IPaymentTypeFactory Members -

        /// <summary>
        /// The payment itself must not be null, since its fields are read directly. Creditor,
        /// Creditor.Account and RemittanceInformation may be null; the ?. operators then pass null
        /// for those arguments. Each handled case returns a new object from the chosen factory, not
        /// the input.
        /// </summary>
        public IAtomicPayment AddTypeInformation(PaymentType paymentType, IAtomicPayment payment)
        {
            switch (paymentType)
            {
                // Isr passes the creditor as name, address and account number. It uses
                // ReferenceNumber rather than CreditorReference and passes no Communication.
                case PaymentType.Isr:
                    return InterfaceProvider.Provide<IIsrPaymentFactory>().Create(
                        payment.Identification,
                        payment.CustomIdentification,
                        payment.IbanAccountId,
                        payment.IsSalary,
                        payment.Creditor?.Name,
                        payment.Creditor?.Address,
                        payment.Creditor?.Account?.Number,
                        payment.Amount,
                        payment.Currency,
                        payment.RequestedExecutionDate,
                        payment.RemittanceInformation?.ReferenceNumber,
                        payment.Reason,
                        payment.RemittanceInformation?.AccountingText,
                        payment.AdditionalPayload,
                        payment.AccountingAccount,
                        payment.CustomAccountingAccount,
                        payment.DynamicFields
                        );

                // PostalIs also splits the creditor, but it passes CreditorReference and
                // Communication. PostalIsPaymentFactory rebuilds the party from name, address and
                // account number with null as the party factory's fourth argument. Any other party
                // data on the input creditor is therefore not carried over.
                case PaymentType.PostalIs:
                    return InterfaceProvider.Provide<IPostalIsPaymentFactory>().Create(
                        payment.Identification,
                        payment.CustomIdentification,
                        payment.IbanAccountId,
                        payment.IsSalary,
                        payment.Creditor?.Name,
                        payment.Creditor?.Address,
                        payment.Creditor?.Account?.Number,
                        payment.Amount,
                        payment.Currency,
                        payment.RequestedExecutionDate,
                        payment.RemittanceInformation?.CreditorReference,
                        payment.RemittanceInformation?.Communication,
                        payment.Reason,
                        payment.RemittanceInformation?.AccountingText,
                        payment.AdditionalPayload,
                        payment.AccountingAccount,
                        payment.CustomAccountingAccount,
                        payment.DynamicFields
                        );

                // BankIs hands over the whole Creditor object. It passes currency but no charge
                // bearer.
                case PaymentType.BankIs:
                    return InterfaceProvider.Provide<IBankIsPaymentFactory>().Create(
                        payment.Identification,
                        payment.CustomIdentification,
                        payment.IbanAccountId,
                        payment.IsSalary,
                        payment.Creditor,
                        payment.Amount,
                        payment.Currency,
                        payment.RequestedExecutionDate,
                        payment.RemittanceInformation?.CreditorReference,
                        payment.RemittanceInformation?.Communication,
                        payment.Reason,
                        payment.RemittanceInformation?.AccountingText,
                        payment.AdditionalPayload,
                        payment.AccountingAccount,
                        payment.CustomAccountingAccount,
                        payment.DynamicFields
                        );

                // Domestic has the same argument shape as BankIs, with CreditorReference and
                // Communication as the remittance fields.
                case PaymentType.Domestic:
                    return InterfaceProvider.Provide<IDomesticPaymentFactory>().Create(
                        payment.Identification,
                        payment.CustomIdentification,
                        payment.IbanAccountId,
                        payment.IsSalary,
                        payment.Creditor,
                        payment.Amount,
                        payment.Currency,
                        payment.RequestedExecutionDate,
                        payment.RemittanceInformation?.CreditorReference,
                        payment.RemittanceInformation?.Communication,
                        payment.Reason,
                        payment.RemittanceInformation?.AccountingText,
                        payment.AdditionalPayload,
                        payment.AccountingAccount,
                        payment.CustomAccountingAccount,
                        payment.DynamicFields
                        );

                // DomesticQrIban passes the whole creditor, but takes ReferenceNumber rather than
                // CreditorReference, together with Communication. The line break inside
                // payment.Currency does not change the arguments.
                case PaymentType.DomesticQrIban:
                    return InterfaceProvider.Provide<IDomesticQrIbanPaymentFactory>().Create(
                        payment.Identification,
                        payment.CustomIdentification,
                        payment.IbanAccountId,
                        payment.IsSalary,
                        payment.Creditor,
                        payment.Amount, payment.
                        Currency,
                        payment.RequestedExecutionDate,
                        payment.RemittanceInformation?.ReferenceNumber,
                        payment.RemittanceInformation?.Communication,
                        payment.Reason,
                        payment.RemittanceInformation?.AccountingText,
                        payment.AdditionalPayload,
                        payment.AccountingAccount,
                        payment.CustomAccountingAccount,
                        payment.DynamicFields
                        );

                // DomesticForeignCurrency is a case that passes ChargeBearer, placed between
                // Currency and RequestedExecutionDate.
                case PaymentType.DomesticForeignCurrency:
                    return InterfaceProvider.Provide<IDomesticForeignCurrencyPaymentFactory>().Create(
                        payment.Identification,
                        payment.CustomIdentification,
                        payment.IbanAccountId,
                        payment.IsSalary,
                        payment.Creditor,
                        payment.Amount,
                        payment.Currency,
                        payment.ChargeBearer,
                        payment.RequestedExecutionDate,
                        payment.RemittanceInformation?.CreditorReference,
                        payment.RemittanceInformation?.Communication,
                        payment.Reason,
                        payment.RemittanceInformation?.AccountingText,
                        payment.AdditionalPayload,
                        payment.AccountingAccount,
                        payment.CustomAccountingAccount,
                        payment.DynamicFields
                        );

                // Sepa passes no currency and no charge bearer. SepaPaymentFactory fixes the
                // currency to euro and the charge bearer to Slev, so the input payment's Currency
                // and ChargeBearer are dropped.
                case PaymentType.Sepa:
                    return InterfaceProvider.Provide<ISepaPaymentFactory>().Create(
                        payment.Identification,
                        payment.CustomIdentification,
                        payment.IbanAccountId,
                        payment.IsSalary,
                        payment.Creditor,
                        payment.Amount,
                        payment.RequestedExecutionDate,
                        payment.RemittanceInformation?.CreditorReference,
                        payment.RemittanceInformation?.Communication,
                        payment.Reason,
                        payment.RemittanceInformation?.AccountingText,
                        payment.AdditionalPayload,
                        payment.AccountingAccount,
                        payment.CustomAccountingAccount,
                        payment.DynamicFields
                        );

                // International has the same argument shape as DomesticForeignCurrency, including
                // ChargeBearer.
                case PaymentType.International:
                    return InterfaceProvider.Provide<IInternationalPaymentFactory>().Create(
                        payment.Identification,
                        payment.CustomIdentification,
                        payment.IbanAccountId,
                        payment.IsSalary,
                        payment.Creditor,
                        payment.Amount,
                        payment.Currency,
                        payment.ChargeBearer,
                        payment.RequestedExecutionDate,
                        payment.RemittanceInformation?.CreditorReference,
                        payment.RemittanceInformation?.Communication,
                        payment.Reason,
                        payment.RemittanceInformation?.AccountingText,
                        payment.AdditionalPayload,
                        payment.AccountingAccount,
                        payment.CustomAccountingAccount,
                        payment.DynamicFields
                        );

                // DomesticPostalOrder passes creditor name and address but no account number and
                // no currency.
                case PaymentType.DomesticPostalOrder:
                    return InterfaceProvider.Provide<IDomesticPostalOrderPaymentFactory>().Create(
                        payment.Identification,
                        payment.CustomIdentification,
                        payment.IbanAccountId,
                        payment.IsSalary,
                        payment.Creditor?.Name,
                        payment.Creditor?.Address,
                        payment.Amount,
                        payment.RequestedExecutionDate,
                        payment.RemittanceInformation?.CreditorReference,
                        payment.RemittanceInformation?.Communication,
                        payment.Reason,
                        payment.RemittanceInformation?.AccountingText,
                        payment.AdditionalPayload,
                        payment.AccountingAccount,
                        payment.CustomAccountingAccount,
                        payment.DynamicFields
                        );

                // Cheque passes creditor name and address without an account number, and includes
                // both Currency and ChargeBearer.
                case PaymentType.Cheque:
                    return InterfaceProvider.Provide<IChequePaymentFactory>().Create(
                        payment.Identification,
                        payment.CustomIdentification,
                        payment.IbanAccountId,
                        payment.IsSalary,
                        payment.Creditor?.Name,
                        payment.Creditor?.Address,
                        payment.Amount,
                        payment.Currency,
                        payment.ChargeBearer,
                        payment.RequestedExecutionDate,
                        payment.RemittanceInformation?.CreditorReference,
                        payment.RemittanceInformation?.Communication,
                        payment.Reason,
                        payment.RemittanceInformation?.AccountingText,
                        payment.AdditionalPayload,
                        payment.AccountingAccount,
                        payment.CustomAccountingAccount,
                        payment.DynamicFields
                        );

                // Any other value, including one outside the listed members, falls through, and
                // the original payment is returned as it came.
                default:
                    break;
            }

            return payment;
        }

        #endregion
    }
}
