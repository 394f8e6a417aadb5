/*
 * Carries a Bvr account's Guid together with that account's settings, its accounting plans and a
 * validation report, tagged BvrAccountModified. Each constructor argument goes into the get-only
 * property of the same name and nothing else happens. The event is therefore only as consistent as
 * the values its caller passes.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class BvrAccountModified : DomainEvent, IBvrAccountModified
    {
        public BvrAccountModified(
            Guid id,
            DateTime creationDate,
            int version,
            Guid accountId,
            string title,
            string description,
            string qrIban,
            IFinancialInstitution bankBranch,
            string cresusFilePrefix,
            IBvrReferenceFormat referenceFormat,
            IParty party,
            string beneficiaryName,
            IAddress beneficiaryAddress,
            string importPath,
            IEnumerable<IBvrAccountingPlan> accountingPlans,
            IBvrAccountingPlan defaultAccountingPlan,
            IValidationReport report
        )
            : base(id, "BvrAccountModified", creationDate, version)
        {
            // AccountId is the only value-type argument; every other one is a reference that may
            // be null and is stored without checks.
            AccountId = accountId;
            Title = title;
            Description = description;
            QrIban = qrIban;
            BankBranch = bankBranch;
            CresusFilePrefix = cresusFilePrefix;
            ReferenceFormat = referenceFormat;
            Party = party;
            BeneficiaryName = beneficiaryName;
            BeneficiaryAddress = beneficiaryAddress;
            ImportPath = importPath;
            // The sequence is stored as passed, neither enumerated nor copied, so a deferred query
            // would run again each time a reader enumerates AccountingPlans.
            AccountingPlans = accountingPlans;
            // DefaultAccountingPlan is stored on its own; nothing here checks that it is one of
            // AccountingPlans.
            DefaultAccountingPlan = defaultAccountingPlan;
            Report = report;
        }

        public Guid AccountId { get; }

        public string Title { get; }

        public string Description { get; }

        public string QrIban { get; }

        public IFinancialInstitution BankBranch { get; }

        public string CresusFilePrefix { get; }

        public IBvrReferenceFormat ReferenceFormat { get; }

        public IParty Party { get; }

        public string BeneficiaryName { get; }

        public IAddress BeneficiaryAddress { get; }

        public string ImportPath { get; }

        public IEnumerable<IBvrAccountingPlan> AccountingPlans { get; }

        public IBvrAccountingPlan DefaultAccountingPlan { get; }

        public IValidationReport Report { get; }

        public const int SupportedVersion = 1;
    }
}
