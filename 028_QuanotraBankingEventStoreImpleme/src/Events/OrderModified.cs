/*
 * Domain event capturing an edit to an order. The constructor copies thirteen values into
 * read-only properties and hands id, creation date, version and the name "OrderModified" to
 * DomainEvent.
 */
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Payment;

using System;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class OrderModified : DomainEvent, IOrderModified
    {
        public const int SupportedVersion = 1;

        /// <summary>
        /// Seven values are nullable and can be absent: status, archive flag, salary flag, batch
        /// booking, advice mode, ISO specifications and express execution. OrderId, Date and
        /// IbanAccountId are non-nullable value types that always hold a value, while Title,
        /// Description and ChargeBearer are strings with no null check.
        /// </summary>
        public OrderModified(Guid id, DateTime creationDate, int version, Guid orderId, DateTime date, string title, string description, TransmissionStatus? status, bool? isArchived, Guid ibanAccountId,
             bool? isSalary, bool? batchBooking, AdviceMode? adviceMode, IsoSpecifications? isoSpecifications, string chargeBearer, bool? expressExecution)
             : base(id, "OrderModified", creationDate, version)
        {
            this.OrderId = orderId;
            this.Date = date;
            this.Title = title;
            this.Description = description;
            // A null status is stored as is; no default is applied here.
            this.Status = status;
            this.IsArchived = isArchived;
            this.IbanAccountId = ibanAccountId;
            this.IsSalary = isSalary;
            this.BatchBooking = batchBooking;
            this.AdviceMode = adviceMode;
            this.IsoSpecifications = isoSpecifications;
            this.ChargeBearer = chargeBearer;
            this.ExpressExecution = expressExecution;
        }

        public Guid OrderId { get;  }

        public DateTime Date { get; }

        public string Title { get; }

        public string Description { get; }

        public TransmissionStatus? Status { get; }

        public bool? IsArchived { get; }

        public Guid IbanAccountId { get; }

        public bool? IsSalary { get; }

        public bool? BatchBooking { get; }

        public AdviceMode? AdviceMode { get; }

        public IsoSpecifications? IsoSpecifications { get; }

        public string ChargeBearer { get; }

        public bool? ExpressExecution { get; }
    }
}
