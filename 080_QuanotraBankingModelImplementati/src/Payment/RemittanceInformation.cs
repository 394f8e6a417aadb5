/*
 * Immutable bundle of a payment's four remittance texts. AtomicPayment.WithCommunication replaces
 * the communication by building a new instance and copying the other three values across.
 */
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Model.Implementation.Payment
{
    internal sealed class RemittanceInformation : IRemittanceInformation
    {
        public RemittanceInformation(string communication, string referenceNumber, string creditorReference, string accountingText)
        {
            this.Communication = communication;
            this.ReferenceNumber = referenceNumber;
            this.CreditorReference = creditorReference;
            this.AccountingText = accountingText;
        }

        public string Communication { get; }
        public string ReferenceNumber { get; }
        public string CreditorReference { get; }
        public string AccountingText { get; }
    }
}
