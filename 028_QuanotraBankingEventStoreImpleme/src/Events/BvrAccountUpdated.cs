/*
 * Records a BVR account's updated values as an event: the constructor passes id, creation date and
 * version to the DomainEvent base with the fixed type name "BvrAccountUpdated", then copies each
 * argument into a get-only property, so no value can change after construction.
 */
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    /// <summary>
    /// An event of type "BvrAccountUpdated" sent when a BVR account was updated.
    /// </summary>
    internal class BvrAccountUpdated : DomainEvent, IBvrAccountUpdated
    {
        /// <summary>
        /// No argument is checked here, so null strings, a null address or a null plan sequence are
        /// stored as given.
        /// </summary>
        public BvrAccountUpdated(Guid id, DateTime creationDate, int version, Guid accountId, string title, string description, string prefix, int referenceNumberSize, string beneficiaryName, IAddress beneficiaryAddress, IEnumerable<IBvrAccountingPlan> accountingPlans)
            : base(id, "BvrAccountUpdated", creationDate, version)
        {
            this.AccountId = accountId;
            this.Title = title;
            this.Description = description;
            this.Prefix = prefix;
            this.ReferenceNumberSize = referenceNumberSize;
            this.BeneficiaryName = beneficiaryName;
            this.BeneficiaryAddress = beneficiaryAddress;
            // The sequence reference is kept as passed, so a lazily built sequence is evaluated
            // again each time a reader enumerates it.
            this.AccountingPlans = accountingPlans;
        }

        public Guid AccountId { get; }
        public string Title { get; }
        public string Description { get; }
        public string Prefix { get; }
        public int ReferenceNumberSize { get; }
        public string BeneficiaryName { get; }
        public IAddress BeneficiaryAddress { get; }
        public IEnumerable<IBvrAccountingPlan> AccountingPlans { get; }
    }
}
