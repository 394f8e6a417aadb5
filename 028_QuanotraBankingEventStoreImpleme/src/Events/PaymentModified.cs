/*
 * Domain event capturing an edit to a single payment identified by a string id. The constructor
 * copies nine values into read-only properties and gives id, creation date, version and the name
 * "PaymentModified" to DomainEvent.
 */
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Dynamic;

using System;
using System.Collections.Generic;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class PaymentModified : DomainEvent, IPaymentModified
    {
        public const int SupportedVersion = 1;

        /// <summary>
        /// Amount is the only nullable value type here; RequestedExecutionDate and IbanAccountId
        /// always carry a value.
        /// </summary>
        public PaymentModified(Guid id, DateTime creationDate, int version, string paymentId, string customIdentification, DateTime requestedExecutionDate, Guid ibanAccountId, decimal? amount,
            string communication, string accountingAccount, string customAccountingAccount, Dictionary<string, IDynamicField> fields)
             : base(id, "PaymentModified", creationDate, version)
        {
            this.PaymentId = paymentId;
            this.CustomIdentification = customIdentification;
            this.RequestedExecutionDate = requestedExecutionDate;
            this.IbanAccountId = ibanAccountId;
            this.Amount = amount;
            this.Communication = communication;
            this.AccountingAccount = accountingAccount;
            this.CustomAccountingAccount = customAccountingAccount;
            this.Fields = fields;
        }

        public string PaymentId { get;  }

        public string CustomIdentification { get; }

        public DateTime RequestedExecutionDate { get; }

        public Guid IbanAccountId { get; }

        public decimal? Amount { get; }

        public string Communication { get; }

        public string AccountingAccount { get; }

        public string CustomAccountingAccount { get; }

        /// <summary>
        /// The dictionary of dynamic fields is stored by reference, so the event shares it with the
        /// caller and later edits to it show through this property.
        /// </summary>
        public Dictionary<string, IDynamicField> Fields { get; }
    }
}
