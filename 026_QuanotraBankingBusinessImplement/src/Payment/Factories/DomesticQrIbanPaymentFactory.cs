/*
 * Builds a QR-IBAN domestic transfer. Its remittance information is created from the
 * communication, the reference number and the accounting text rather than from a creditor
 * reference.
 */
using Quanotra.Banking.Base;
using Quanotra.Banking.Business.Payment;
using Quanotra.Banking.Business.Payment.Factories;
using Quanotra.Banking.Model.Dynamic;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;

namespace Quanotra.Banking.Business.Implementation.Payment.Factories
{
    internal sealed class DomesticQrIbanPaymentFactory : IDomesticQrIbanPaymentFactory
    {
        /// <summary>
        /// The reference number goes to the general remittance Create. In the generator, a
        /// non-blank QR-IBAN reference number is typed QRR and left-padded with zeroes to 27
        /// characters when it is shorter.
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
            string isrReferenceNumber,
            string communication,
            string reason,
            string accountingText,
            string additionalPayload,
            string accountingAccount,
            string customAccountingAccount,
            Dictionary<string, IDynamicField> dynamicFields
        )
        {
            // The enum name becomes the type string that the generator uses to select the QR-IBAN
            // rules.
            var paymentType = PaymentType.DomesticQrIban;

            // Because the type is DomesticQrIban, the generator always writes the communication as
            // AddtlRmtInf and never as Ustrd, whatever the other remittance fields contain.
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
                InterfaceProvider.Provide<IRemittanceInformationFactory>().Create(communication, isrReferenceNumber, default, accountingText),
                requestedExecutionDate, default, default, default,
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
