/*
 * Domain event for executed payments of an order: per-payment IPaymentExecutionInfo objects plus
 * the order id and file names, registered with DomainEvent as "PaymentsExecuted".
 */
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Payment;

using System;
using System.Collections.Generic;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class PaymentsExecuted : DomainEvent, IPaymentsExecuted
    {
        public const int SupportedVersion = 1;

        public PaymentsExecuted(Guid id, DateTime creationDate, int version, Guid orderId, IPaymentExecutionInfo[] payments, IEnumerable<string> fileNames)
            : base(id, "PaymentsExecuted", creationDate, version)
        {
            this.OrderId = orderId;
            this.Payments = payments;
            // Stored as the given IEnumerable with no copy, so a lazy sequence is re-enumerated on
            // each read.
            this.FileNames = fileNames;
        }

        public Guid OrderId { get;  }

        public IPaymentExecutionInfo[] Payments { get; }

        public IEnumerable<string> FileNames { get; }
    }
}
