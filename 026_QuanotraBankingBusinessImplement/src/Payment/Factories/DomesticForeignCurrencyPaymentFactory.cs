/*
 * Builds a domestic foreign-currency atomic payment as a plain transfer. It carries the caller's
 * currency and charge bearer, with remittance information built from the creditor reference,
 * communication and accounting text.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Business.Payment.Factories;
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;

namespace Quanotra.Banking.Business.Implementation.Payment.Factories
{
    internal sealed class DomesticForeignCurrencyPaymentFactory : IDomesticForeignCurrencyPaymentFactory
    {
        /// <summary>
        /// The arguments and the delegation are the same as in InternationalPaymentFactory; only
        /// the PaymentType value differs.
        /// </summary>
        public IAtomicPayment Create
        (
            string identification,
            string customIdentification,
            Guid ibanAccountId,
            bool isSalary, IParty creditor,
            decimal? amount,
            string currency,
            string chargeBearer,
            DateTime? requestedExecutionDate,
            string creditorReference,
            string communication,
            string reason,
            string accountingText,
            string additionalPayload,
            string accountingAccount,
            string customAccountingAccount,
            Dictionary<string, IDynamicField> dynamicFields
        )
        {
            // The type is stored as its enum name, which the generator parses back with
            // ToEnum<PaymentType>.
            var paymentType = PaymentType.DomesticForeignCurrency;

            // No local instrument is set, but for non-salary groups the generator still writes
            // PmtTpInf with the service level. The charge bearer given here reaches ChrgBr only
            // when the generator's override is reduced to null.
            return InterfaceProvider.Provide<IAtomicPaymentFactory>().Create
            (
                identification,
                customIdentification,
                paymentType.ToString(),
                ibanAccountId,
                isSalary,
                creditor,
                amount,
                currency,
                InterfaceProvider.Provide<IRemittanceInformationFactory>().CreateFromCreditorReference(creditorReference, communication, accountingText),
                requestedExecutionDate,
                default,
                chargeBearer,
                default,
                PaymentMethods.Trf,
                reason,
                additionalPayload,
                accountingAccount,
                customAccountingAccount,
                dynamicFields
            );
        }
    }
}
