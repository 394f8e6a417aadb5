/*
 * Carries the summary fields of a payment as read-only properties. The class is unsealed so it can
 * serve as the base for PaymentExecutionInfo and PaymentTransmissionInfo, which pass these eight
 * values through this constructor and add their own.
 */
using Quanotra.Banking.Model.Payment;
using System;

namespace Quanotra.Banking.Model.Implementation.Payment
{
    internal class PaymentInfo : IPaymentInfo
    {
        /// <summary>
        /// Adding a parameter here means updating both subclass constructors and all three info
        /// factories, which pass these values positionally.
        /// </summary>
        public PaymentInfo(string paymentId, string customIdentification, DateTime? requestedExecutionDate, string iban, string ibanTitle, string communication, string accountingAccount, bool? ibanReconciliationEnabled)
        {
            this.PaymentId = paymentId;
            this.CustomIdentification = customIdentification;
            this.RequestedExecutionDate = requestedExecutionDate;
            this.Iban = iban;
            this.IbanTitle = ibanTitle;
            this.Communication = communication;
            this.AccountingAccount = accountingAccount;
            this.IbanReconciliationEnabled = ibanReconciliationEnabled;
        }

        public string PaymentId { get; }
        public string CustomIdentification { get; }
        public DateTime? RequestedExecutionDate { get; }
        public string Iban { get; }
        public string IbanTitle { get; }
        public string Communication { get; }
        public string AccountingAccount { get; }
        public bool? IbanReconciliationEnabled { get; }
    }
}
