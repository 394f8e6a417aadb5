/*
 * Base payment data extended by transmission and execution info: ids, optional execution date,
 * IBAN and title, communication, accounting account and reconciliation flag.
 */
using System;

namespace Quanotra.Banking.Model.Payment
{
    public interface IPaymentInfo
    {
        string PaymentId { get; }

        string CustomIdentification { get; }

        DateTime? RequestedExecutionDate { get; }

        string Iban { get; }

        string IbanTitle { get; }

        string Communication { get; }

        string AccountingAccount { get; }

        bool? IbanReconciliationEnabled { get; }
    }
}
