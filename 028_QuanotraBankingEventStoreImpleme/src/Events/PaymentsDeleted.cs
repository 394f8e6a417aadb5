/*
 * Domain event listing deleted payments as paymentIds string pairs only, with no order id. The
 * base fields go to DomainEvent under the name "PaymentsDeleted".
 */
using Quanotra.Banking.EventStore.Events;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class PaymentsDeleted : DomainEvent, IPaymentsDeleted
    {
        public const int SupportedVersion = 1;

        public PaymentsDeleted(Guid id, DateTime creationDate, int version, Tuple<string, string>[] paymentIds)
        : base(id, "PaymentsDeleted", creationDate, version)
        {
            this.PaymentIds = paymentIds;
        }

        public Tuple<string, string>[] PaymentIds { get;  }
    }
}
