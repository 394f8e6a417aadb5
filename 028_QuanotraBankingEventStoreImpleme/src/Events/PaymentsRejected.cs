/*
 * Domain event for rejected payments of an order, holding the order id, IPaymentInfo objects and
 * file names, with the base fields passed to DomainEvent as "PaymentsRejected".
 */
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Payment;

using System;
using System.Collections.Generic;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class PaymentsRejected : DomainEvent, IPaymentsRejected
    {
        /// <summary>
        /// Set to 2 while every other event class here declares 1; the constructor does not compare
        /// it with the version argument.
        /// </summary>
        public const int SupportedVersion = 2;

        public PaymentsRejected(Guid id, DateTime creationDate, int version, Guid orderId, IPaymentInfo[] payments, IEnumerable<string> fileNames)
             : base(id, "PaymentsRejected", creationDate, version)
        {
            this.OrderId = orderId;
            this.Payments = payments;
            this.FileNames = fileNames;
        }

        public Guid OrderId { get;  }

        public IPaymentInfo[] Payments { get; }

        public IEnumerable<string> FileNames { get; }
    }
}
