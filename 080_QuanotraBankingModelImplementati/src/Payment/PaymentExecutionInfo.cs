/*
 * Extends PaymentInfo with a nullable booking date and a nullable execution change type. The
 * constructor hands the eight shared fields to the base and sets only the two additions itself.
 */
using Quanotra.Banking.Model.Payment;
using System;

namespace Quanotra.Banking.Model.Implementation.Payment
{
    internal sealed class PaymentExecutionInfo : PaymentInfo, IPaymentExecutionInfo
    {
        public PaymentExecutionInfo(string paymentId, string customIdentification, DateTime? requestedExecutionDate, string iban, string ibanTitle, string communication, string accountingAccount, bool? ibanReconciliationEnabled, DateTime? bookingDate, ExecutionChangeType? changeType)
            : base(paymentId, customIdentification, requestedExecutionDate, iban, ibanTitle, communication, accountingAccount, ibanReconciliationEnabled)
        {
            this.BookingDate = bookingDate;
            this.ChangeType = changeType;
        }

        public DateTime? BookingDate { get; }
        public ExecutionChangeType? ChangeType { get; }
    }
}
