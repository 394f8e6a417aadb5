/*
 * Declares two read-only domain events for updates to the two account kinds. Each carries the
 * account's id, its descriptive fields, owner or beneficiary details and its typed accounting
 * plans.
 */
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.EventStore.Events
{
    public interface IIbanAccountUpdated : IDomainEvent
    {
        Guid AccountId { get; }
        string Title { get; }
        string Description { get; }
        string Currency { get; }
        string OwnerName { get; }
        IAddress OwnerAddress { get; }
        /// <summary>
        /// These three are nullable, so an event may carry no value for them. In contrast, every
        /// value-typed member of the BVR event must always hold a value.
        /// </summary>
        bool? IsSalary { get; }
        bool? BatchBooking { get; }
        AdviceModes? AdviceMode { get; }
        IEnumerable<IIbanAccountingPlan> AccountingPlans { get; }
        string TempAssetsAccountNumber { get; }
    }

    public interface IBvrAccountUpdated : IDomainEvent
    {
        Guid AccountId { get; }
        string Title { get; }
        string Description { get; }
        string Prefix { get; }
        int ReferenceNumberSize { get; }
        string BeneficiaryName { get; }
        IAddress BeneficiaryAddress { get; }
        IEnumerable<IBvrAccountingPlan> AccountingPlans { get; }
    }
}
