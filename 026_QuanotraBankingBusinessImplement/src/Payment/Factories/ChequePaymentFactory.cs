/*
 * Builds a cheque atomic payment. It assembles the creditor party from a bare name and address,
 * then passes the cheque method and the caller's charge bearer to the shared atomic payment
 * factory.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Business.Payment.Factories;
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;

namespace Quanotra.Banking.Business.Implementation.Payment.Factories
{
    internal sealed class ChequePaymentFactory : IChequePaymentFactory
    {
        /// <summary>
        /// The creditor arrives as a name and address rather than a party. Because the type is not
        /// Isr, the generator writes that address under Cdtr as PstlAdr.
        /// </summary>
        public IAtomicPayment Create
        (
            string identification,
            string customIdentification,
            Guid ibanAccountId,
            bool isSalary,
            string creditorName,
            IAddress creditorAddress,
            decimal? amount,
            string currency, string chargeBearer,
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
            // The enum name becomes the stored type string that the transaction generator parses
            // back with ToEnum<PaymentType>.
            var paymentType = PaymentType.Cheque;

            // No local instrument is passed, so the generator's LclInstrm gets no Cd value. The
            // caller's chargeBearer is used for ChrgBr only when the override given to the
            // generator is reduced to null by EnsureNull. The two default! party arguments are the
            // slots IsrPaymentFactory fills with an account.
            return InterfaceProvider.Provide<IAtomicPaymentFactory>().Create
            (
                identification,
                customIdentification,
                paymentType.ToString(),
                ibanAccountId,
                isSalary,
                InterfaceProvider.Provide<IPartyFactory>().Create(creditorName, creditorAddress, default!, default!),
                amount,
                currency,
                InterfaceProvider.Provide<IRemittanceInformationFactory>().CreateFromCreditorReference(creditorReference, communication, accountingText),
                requestedExecutionDate,
                default!,
                chargeBearer,
                default!,
                PaymentMethods.Chk,
                reason,
                additionalPayload,
                accountingAccount,
                customAccountingAccount,
                dynamicFields
            );
        }
    }
}
