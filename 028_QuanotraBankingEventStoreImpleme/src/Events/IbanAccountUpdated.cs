/*
 * Records an IBAN account's updated values as an event: the DomainEvent base receives id, creation
 * date, version and the fixed type name "IbanAccountUpdated", and the constructor fills get-only
 * properties that stay fixed afterwards.
 */
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    /// <summary>
    /// An event of type "IbanAccountUpdated" sent when an IBAN account was updated.
    /// </summary>
    internal class IbanAccountUpdated : DomainEvent, IIbanAccountUpdated
    {
        /// <summary>
        /// Arguments are stored unchecked, and IsSalary, BatchBooking and AdviceMode are nullable,
        /// so a caller may pass null for any of them and the event keeps that null.
        /// </summary>
        public IbanAccountUpdated(Guid id, DateTime creationDate, int version, Guid accountId, string title, string description, string currency, string ownerName, IAddress ownerAddress, bool? isSalary, bool? batchBooking, AdviceModes? adviceMode, IEnumerable<IIbanAccountingPlan> accountingPlans, string tempAssetsAccountNumber)
            : base(id, "IbanAccountUpdated", creationDate, version)
        {
            this.AccountId = accountId;
            this.Title = title;
            this.Description = description;
            this.Currency = currency;
            this.OwnerName = ownerName;
            this.OwnerAddress = ownerAddress;
            this.IsSalary = isSalary;
            this.BatchBooking = batchBooking;
            this.AdviceMode = adviceMode;
            // The plan sequence is stored by reference, so a lazily built one is evaluated again
            // on every enumeration.
            this.AccountingPlans = accountingPlans;
            this.TempAssetsAccountNumber = tempAssetsAccountNumber;
        }

        public Guid AccountId { get; }
        public string Title { get; }
        public string Description { get; }
        public string Currency { get; }
        public string OwnerName { get; }
        public IAddress OwnerAddress { get; }
        public bool? IsSalary { get; }
        public bool? BatchBooking { get; }
        public AdviceModes? AdviceMode { get; }
        public IEnumerable<IIbanAccountingPlan> AccountingPlans { get; }
        /// <summary>
        /// A plain string with no format or length check, so any value, including null or empty, is
        /// carried through unchanged.
        /// </summary>
        public string TempAssetsAccountNumber { get; }
    }
}
