/*
 * Builds an Isr transfer atomic payment. The creditor party is assembled from name, address and an
 * account created from the ISR number, and the remittance information comes from the ISR reference
 * number and accounting text.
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
    /// Creates Isr payments with local instrument Ch01. The ISR number becomes the creditor
    /// account number. The generator omits the creditor address for this type, even though one is
    /// passed in.
    /// </summary>
    internal sealed class IsrPaymentFactory : IIsrPaymentFactory
    {
        /// <summary>
        /// There is no communication parameter, so the remittance carries only the reference number
        /// and accounting text. The generator writes a non-blank reference number as a
        /// canonicalized Ref ahead of any creditor reference.
        /// </summary>
        public IAtomicPayment Create
        (
            string identification,
            string customIdentification,
            Guid ibanAccountId,
            bool isSalary,
            string creditorName,
            IAddress creditorAddress,
            string isrNumber,
            decimal? amount,
            string currency,
            DateTime? requestedExecutionDate,
            string isrReferenceNumber,
            string reason,
            string accountingText,
            string additionalPayload,
            string accountingAccount,
            string customAccountingAccount,
            Dictionary<string, IDynamicField> dynamicFields
        )
        {
            // The enum name becomes the stored type string. The generator compares the parsed
            // value against PaymentType.Isr to drop the creditor address and any creditor
            // reference.
            var paymentType = PaymentType.Isr;

            // The ISR number becomes an account through IAccountFactory.CreateFromNumber. If that
            // account has no IBAN, the generator writes the number under CdtrAcct/Othr/Id:
            // canonicalized when the postal account check accepts it, raw otherwise. Ch01 is not
            // Cpp, so it is written under LclInstrm/Prtry.
            return InterfaceProvider.Provide<IAtomicPaymentFactory>().Create
            (
                identification,
                customIdentification,
                paymentType.ToString(),
                ibanAccountId, isSalary,
                InterfaceProvider.Provide<IPartyFactory>().Create(creditorName, creditorAddress, InterfaceProvider.Provide<IAccountFactory>().CreateFromNumber(isrNumber), default!),
                amount, currency,
                InterfaceProvider.Provide<IRemittanceInformationFactory>().CreateFromReferenceNumber(isrReferenceNumber, accountingText),
                requestedExecutionDate,
                LocalInstruments.Ch01,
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
