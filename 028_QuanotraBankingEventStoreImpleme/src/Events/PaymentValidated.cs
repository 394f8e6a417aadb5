/*
 * Domain event recording the validation result for one payment. It holds a string payment id, a
 * custom identification, an optional order id and an IValidationReport, with the base fields
 * passed to DomainEvent as "PaymentValidated".
 */
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Validation;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class PaymentValidated : DomainEvent, IPaymentValidated
    {
        public const int SupportedVersion = 1;

        public PaymentValidated(Guid id, DateTime creationDate, int version, string paymentId, string customIdentification, Guid? orderId, IValidationReport validation)
             : base(id, "PaymentValidated", creationDate, version)
        {
            this.PaymentId = paymentId;
            this.CustomIdentification = customIdentification;
            this.OrderId = orderId;
            this.Validation = validation;
        }

        public string PaymentId { get;  }

        public string CustomIdentification { get; }

        /// <summary>
        /// Nullable, so the event can be raised without an order id.
        /// </summary>
        public Guid? OrderId { get; }

        public IValidationReport Validation { get; }
    }
}
