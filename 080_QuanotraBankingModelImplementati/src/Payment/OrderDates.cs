/*
 * Immutable holder for four optional timestamps of an order. Each is set once by the constructor,
 * any of them may be null, and nothing here checks their order or presence.
 */
using Quanotra.Banking.Model.Payment;
using System;

namespace Quanotra.Banking.Model.Implementation.Payment
{
    internal sealed class OrderDates : IOrderDates
    {
        public OrderDates(DateTime? creationDate, DateTime? transmissionDate, DateTime? lastModificationDate, DateTime? archivingDate)
        {
            this.CreationDate = creationDate;
            this.TransmissionDate = transmissionDate;
            this.LastModificationDate = lastModificationDate;
            this.ArchivingDate = archivingDate;
        }

        public DateTime? CreationDate { get; }
        public DateTime? TransmissionDate { get; }
        public DateTime? LastModificationDate { get; }
        public DateTime? ArchivingDate { get; }
    }
}
