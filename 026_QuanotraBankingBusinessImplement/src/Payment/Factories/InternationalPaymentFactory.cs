/*
 * Builds an international transfer atomic payment. It carries the caller's currency and charge
 * bearer, with remittance information built from the creditor reference, communication and
 * accounting text.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Business.Payment.Factories;
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;

namespace Quanotra.Banking.Business.Implementation.Payment.Factories
{
    internal sealed class InternationalPaymentFactory : IInternationalPaymentFactory
    {
        /// <summary>
        /// The arguments and the delegation are the same as in
        /// DomesticForeignCurrencyPaymentFactory; only the PaymentType value differs.
        /// </summary>
        public IAtomicPayment Create
        (
            string identification,
            string customIdentification,
            Guid ibanAccountId,
            bool isSalary,
            IParty creditor,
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
            // The enum name is stored as the payment type string and parsed back with
            // ToEnum<PaymentType> during generation.
            var paymentType = PaymentType.International;

            // No local instrument is set. The caller's charge bearer is written as ChrgBr only
            // when the override passed to the generator is reduced to null, because a non-empty
            // override replaces it.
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
