/*
 * Domain event moving a set of payments to one new requested execution date. Every pair in
 * paymentIds shares the single RequestedExecutionDate, and the base fields go to DomainEvent as
 * "PaymentsExecutionDateChanged".
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class PaymentsExecutionDateChanged : DomainEvent, IPaymentsExecutionDateChanged
    {
        public const int SupportedVersion = 1;

        public PaymentsExecutionDateChanged(Guid id, DateTime creationDate, int version, Tuple<string, string>[] paymentIds, DateTime requestedExecutionDate)
             : base(id, "PaymentsExecutionDateChanged", creationDate, version)
        {
            this.PaymentIds = paymentIds;
            this.RequestedExecutionDate = requestedExecutionDate;
        }

        public Tuple<string, string>[] PaymentIds { get;  }

        public DateTime RequestedExecutionDate { get; }
    }
}
