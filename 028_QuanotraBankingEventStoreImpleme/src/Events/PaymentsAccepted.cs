/*
 * Domain event recording acceptance of payments in an order. It carries the order id, the
 * paymentIds string pairs and a sequence of file names, and the base fields go to DomainEvent as
 * "PaymentsAccepted".
 */
using Quanotra.Banking.EventStore.Events;

using System;
using System.Collections.Generic;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class PaymentsAccepted : DomainEvent, IPaymentsAccepted
    {
        public const int SupportedVersion = 1;

        public PaymentsAccepted(Guid id, DateTime creationDate, int version, Guid orderId, Tuple<string, string>[] paymentIds, IEnumerable<string> fileNames)
            : base(id, "PaymentsAccepted", creationDate, version)
        {
            this.OrderId = orderId;
            this.PaymentIds = paymentIds;
            // Kept as the given IEnumerable without materializing it, so a lazy sequence passed in
            // is enumerated again each time FileNames is read.
            this.FileNames = fileNames;
        }

        public Guid OrderId { get;  }

        public Tuple<string, string>[] PaymentIds { get; }

        public IEnumerable<string> FileNames { get; }
    }
}
