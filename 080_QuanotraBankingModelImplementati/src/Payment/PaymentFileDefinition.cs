/*
 * Describes one payment file of an order as five values set once by the constructor; the sequence
 * number and the persistence flag are both optional.
 */
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Implementation.Payment
{
    internal sealed class PaymentFileDefinition : IPaymentFileDefinition
    {
        public PaymentFileDefinition(Guid orderId, string identification, Dictionary<string, IEnumerable<string>> orders, int? generationSequenceNumber, bool? avoidFilePersistance)
        {
            this.OrderId = orderId;
            this.Identification = identification;
            // The Orders dictionary is stored by reference, so later changes the caller makes to
            // it, or to the sequences it holds, show through this object.
            this.Orders = orders;
            this.GenerationSequenceNumber = generationSequenceNumber;
            this.AvoidFilePersistance = avoidFilePersistance;
        }

        public Guid OrderId { get; }
        public string Identification { get; }
        public Dictionary<string, IEnumerable<string>> Orders { get; }
        public int? GenerationSequenceNumber { get; }
        public bool? AvoidFilePersistance { get; }
    }
}
