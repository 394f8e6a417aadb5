/*
 * Builds a BankIs atomic payment by adding the fixed type, local instrument and transfer method to
 * the caller's data, then hands construction to the shared atomic payment factory resolved through
 * InterfaceProvider.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Business.Payment.Factories;
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;

namespace Quanotra.Banking.Business.Implementation.Payment.Factories
{
    /// <summary>
    /// Creates BankIs payments with local instrument Ch03, transfer method and a remittance built
    /// from the creditor reference. No charge bearer is given, so the charge bearer override or the
    /// payment's empty value decides ChrgBr.
    /// </summary>
    internal sealed class BankIsPaymentFactory : IBankIsPaymentFactory
    {
        /// <summary>
        /// Caller values pass through unchecked, so a null amount or creditor reaches the payment
        /// as is. The transaction generator later reads Amount with .Value, which throws
        /// InvalidOperationException if it is still null.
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
            // The payment type is stored as the enum member's name. The transaction generator
            // parses it back with ToEnum<PaymentType>, so this string must match a PaymentType
            // member.
            var paymentType = PaymentType.BankIs;

            // Arguments are positional. The two default! slots after Ch03 are the slot that other
            // factories fill with a charge bearer and the slot after it. Because Ch03 is not Cpp,
            // the generator writes it under LclInstrm/Prtry rather than Cd.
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
                LocalInstruments.Ch03,
                default!,
                default!,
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
