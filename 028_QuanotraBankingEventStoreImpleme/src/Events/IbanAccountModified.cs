/*
 * Carries an Iban account's Guid with that account's descriptive and owner data, file paths,
 * payment options, accounting plans, URL and a validation report, tagged IbanAccountModified. Each
 * constructor argument goes into the get-only property of the same name, and nothing is derived or
 * checked. The event is therefore only as consistent as what its caller passes in.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.EventStore.Events;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.EventStore.Implementation.Events
{
    internal class IbanAccountModified : DomainEvent, IIbanAccountModified
    {
        public IbanAccountModified(
            Guid id,
            DateTime creationDate,
            int version,
            Guid accountId,
            string title,
            string description,
            IFinancialInstitution bankBranch,
            string currency,
            IParty party,
            string ownerName,
            IAddress ownerAddress,
            string importPath,
            bool? isSalary,
            bool? batchBooking,
            AdviceMode? adviceMode,
            IsoSpecifications? isoSpecifications,
            string chargeBearer,
            bool? loadedFromLegacyConfig,
            string exportPath,
            ExecutionStatusStrategy? executionStatusStrategy,
            string downloadsPath,
            bool? ignoreReconciliation,
            IEnumerable<IIbanAccountingPlan> accountingPlans,
            IIbanAccountingPlan defaultAccountingPlan,
            string eBankingUrl,
            IValidationReport report
        )
            : base(id, "IbanAccountModified", creationDate, version)
        {
            // AccountId is the only non-nullable argument; all the others are references or
            // nullable values and are stored without checks.
            AccountId = accountId;
            Title = title;
            Description = description;
            BankBranch = bankBranch;
            Currency = currency;
            Party = party;
            OwnerName = ownerName;
            OwnerAddress = ownerAddress;
            ImportPath = importPath;
            // The bool? and enum? settings keep null apart from false or from a named enum member,
            // so a reader can tell a missing value from an explicit one.
            IsSalary = isSalary;
            BatchBooking = batchBooking;
            AdviceMode = adviceMode;
            IsoSpecifications = isoSpecifications;
            ChargeBearer = chargeBearer;
            LoadedFromLegacyConfig = loadedFromLegacyConfig;
            ExportPath = exportPath;
            ExecutionStatusStrategy = executionStatusStrategy;
            DownloadsPath = downloadsPath;
            IgnoreReconciliation = ignoreReconciliation;
            // The sequence is kept as given, not materialised, so a deferred query runs again on
            // each enumeration of AccountingPlans.
            AccountingPlans = accountingPlans;
            // DefaultAccountingPlan is not checked against AccountingPlans and may name a plan
            // outside that sequence.
            DefaultAccountingPlan = defaultAccountingPlan;
            EBankingUrl = eBankingUrl;
            // The report is held by reference next to the settings and may be null.
            Report = report;
        }

        public Guid AccountId { get; }

        public string Title { get; }

        public string Description { get; }

        public IFinancialInstitution BankBranch { get; }

        public string Currency { get; }

        public IParty Party { get; }

        public string OwnerName { get; }

        public IAddress OwnerAddress { get; }

        public string ImportPath { get; }

        public bool? IsSalary { get; }

        public bool? BatchBooking { get; }

        public AdviceMode? AdviceMode { get; }

        public IsoSpecifications? IsoSpecifications { get; }

        public string ChargeBearer { get; }

        public bool? LoadedFromLegacyConfig { get; }

        public string ExportPath { get; }

        public ExecutionStatusStrategy? ExecutionStatusStrategy { get; }

        public string DownloadsPath { get; }

        public bool? IgnoreReconciliation { get; }

        public IEnumerable<IIbanAccountingPlan> AccountingPlans { get; }

        public IIbanAccountingPlan DefaultAccountingPlan { get; }

        public string EBankingUrl { get; }

        public IValidationReport Report { get; }

        public const int SupportedVersion = 1;
    }
}
