/*
 * Models an IBAN account as an immutable subclass of BankAccount. It adds an IBAN, a currency, an
 * owner name and address, order-generation and accounting options, an e-banking URL and a
 * downloads path. Each With method calls the eighteen-value constructor with one or two values
 * replaced, so the current instance is never modified. WithGeneratedParty derives the Party from
 * the IBAN, the owner and the bank branch through factories resolved from InterfaceProvider. The
 * other With methods leave Party as it was, so call WithGeneratedParty after any change the party
 * depends on.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Quanotra.Banking.Base;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Payment.Factories;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.Model.Implementation.Account
{
    /// <summary>
    /// IBAN bank account. Type is always BankAccountType.Iban. It adds currency, owner, order
    /// generation and accounting options, and e-banking settings.
    /// </summary>
    internal class IbanAccount : BankAccount, IIbanAccount
    {
        /// <summary>
        /// Callers do not supply the account type; it is fixed here. Arguments are stored
        /// unchecked: iban and currency are not validated, and party is not compared with the owner
        /// fields.
        /// </summary>
        public IbanAccount(
            System.Guid identification,
            string title,
            string description,
            Guid? bankId,
            IFinancialInstitution bankBranch,
            IParty party,
            string importPath,
            IValidationReport validation,
            IEnumerable<IAccountingPlan> accountingPlans,
            IAccountingPlan defaultAccountingPlan,
            string iban,
            string currency,
            string ownerName,
            IAddress ownerAddress,
            IOrderGenerationOptions generationOptions,
            IAccountingOptions accountingOptions,
            string eBankingUrl,
            string downloadsPath) : base(
            identification,
            BankAccountType.Iban,
            title,
            description,
            bankId,
            bankBranch,
            party,
            importPath,
            validation,
            accountingPlans,
            defaultAccountingPlan)
        {
            this.Iban = iban;
            this.Currency = currency;
            this.OwnerName = ownerName;
            this.OwnerAddress = ownerAddress;
            this.GenerationOptions = generationOptions;
            this.AccountingOptions = accountingOptions;
            this.EBankingUrl = eBankingUrl;
            this.DownloadsPath = downloadsPath;
        }

        /// <summary>
        /// Replaces only the IBAN. Party still holds the account made from the previous IBAN until
        /// WithGeneratedParty is called on the result.
        /// </summary>
        public IIbanAccount WithIban(string iban) =>
            new IbanAccount(
                this.Identification,
                this.Title,
                this.Description,
                this.BankId,
                this.BankBranch,
                this.Party,
                this.ImportPath,
                this.Validation,
                this.AccountingPlans,
                this.DefaultAccountingPlan,
                iban,
                this.Currency,
                this.OwnerName,
                this.OwnerAddress,
                this.GenerationOptions,
                this.AccountingOptions,
                this.EBankingUrl,
                this.DownloadsPath);

        /// <summary>
        /// Swaps the order-generation options and carries every other value over unchanged, Party
        /// and Validation included.
        /// </summary>
        public IIbanAccount WithGenerationOptions(IOrderGenerationOptions generationOptions) =>
            new IbanAccount(
                this.Identification,
                this.Title,
                this.Description,
                this.BankId,
                this.BankBranch,
                this.Party,
                this.ImportPath,
                this.Validation,
                this.AccountingPlans,
                this.DefaultAccountingPlan,
                this.Iban,
                this.Currency,
                this.OwnerName,
                this.OwnerAddress,
                generationOptions,
                this.AccountingOptions,
                this.EBankingUrl,
                this.DownloadsPath);

        /// <summary>
        /// Swaps the accounting options only. AccountingPlans and DefaultAccountingPlan are
        /// separate values and are not touched.
        /// </summary>
        public IIbanAccount WithAccountingOptions(IAccountingOptions accountingOptions) =>
            new IbanAccount(
                this.Identification,
                this.Title,
                this.Description,
                this.BankId,
                this.BankBranch,
                this.Party,
                this.ImportPath,
                this.Validation,
                this.AccountingPlans,
                this.DefaultAccountingPlan,
                this.Iban,
                this.Currency,
                this.OwnerName,
                this.OwnerAddress,
                this.GenerationOptions,
                accountingOptions,
                this.EBankingUrl,
                this.DownloadsPath);

        /// <summary>
        /// Replaces bank id and branch together. A party generated earlier used the old BankBranch,
        /// so WithGeneratedParty must run again for the party to use the new branch.
        /// </summary>
        public override IBankAccount WithBank(Guid? bankId, IFinancialInstitution bankBranch) =>
            new IbanAccount(
                this.Identification,
                this.Title,
                this.Description,
                bankId,
                bankBranch,
                this.Party,
                this.ImportPath,
                this.Validation,
                this.AccountingPlans,
                this.DefaultAccountingPlan,
                this.Iban,
                this.Currency,
                this.OwnerName,
                this.OwnerAddress,
                this.GenerationOptions,
                this.AccountingOptions,
                this.EBankingUrl,
                this.DownloadsPath);

        /// <summary>
        /// Replaces the e-banking URL. Currency, owner name, owner address and downloads path have
        /// no With method in this class and can only be set through the constructor.
        /// </summary>
        public IIbanAccount WithEBankingUrl(string eBankingUrl) =>
            new IbanAccount(
                this.Identification,
                this.Title,
                this.Description,
                this.BankId,
                this.BankBranch,
                this.Party,
                this.ImportPath,
                this.Validation,
                this.AccountingPlans,
                this.DefaultAccountingPlan,
                this.Iban,
                this.Currency,
                this.OwnerName,
                this.OwnerAddress,
                this.GenerationOptions,
                this.AccountingOptions,
                eBankingUrl,
                this.DownloadsPath);

        /// <summary>
        /// Creates an account from the current Iban, then a party from OwnerName, OwnerAddress,
        /// that account and BankBranch. It returns a copy that holds the new party, with every
        /// other value unchanged.
        /// </summary>
        public override IBankAccount WithGeneratedParty()
        {
            // The factories are looked up on every call rather than stored, so they must be
            // obtainable from InterfaceProvider whenever this runs.
            var accounts = InterfaceProvider.Provide<IAccountFactory>();
            var parties = InterfaceProvider.Provide<IPartyFactory>();
            // The IBAN string goes to the factory exactly as stored; this class does no parsing or
            // check digit test of its own.
            var account = accounts.CreateFromIban(this.Iban);
            var party = parties.Create(
                this.OwnerName,
                this.OwnerAddress,
                account,
                this.BankBranch);
            return new IbanAccount(
                this.Identification,
                this.Title,
                this.Description,
                this.BankId,
                this.BankBranch,
                party,
                this.ImportPath,
                this.Validation,
                this.AccountingPlans,
                this.DefaultAccountingPlan,
                this.Iban,
                this.Currency,
                this.OwnerName,
                this.OwnerAddress,
                this.GenerationOptions,
                this.AccountingOptions,
                this.EBankingUrl,
                this.DownloadsPath);
        }

        /// <summary>
        /// Stores the given report as it is. Nothing reruns validation after other With calls, so a
        /// report can describe an earlier state of the account.
        /// </summary>
        public override IBankAccount WithValidation(IValidationReport validation) =>
            new IbanAccount(
                this.Identification,
                this.Title,
                this.Description,
                this.BankId,
                this.BankBranch,
                this.Party,
                this.ImportPath,
                validation,
                this.AccountingPlans,
                this.DefaultAccountingPlan,
                this.Iban,
                this.Currency,
                this.OwnerName,
                this.OwnerAddress,
                this.GenerationOptions,
                this.AccountingOptions,
                this.EBankingUrl,
                this.DownloadsPath);

        /// <summary>
        /// The new sequence is stored as passed while DefaultAccountingPlan is kept. The copy can
        /// therefore name a default outside the new plans unless WithDefaultAccountingPlan is also
        /// applied.
        /// </summary>
        public override IBankAccount WithAccountingPlans(IEnumerable<IAccountingPlan> plans) =>
            new IbanAccount(
                this.Identification,
                this.Title,
                this.Description,
                this.BankId,
                this.BankBranch,
                this.Party,
                this.ImportPath,
                this.Validation,
                plans,
                this.DefaultAccountingPlan,
                this.Iban,
                this.Currency,
                this.OwnerName,
                this.OwnerAddress,
                this.GenerationOptions,
                this.AccountingOptions,
                this.EBankingUrl,
                this.DownloadsPath);

        /// <summary>
        /// Sets the default without checking that it is one of AccountingPlans.
        /// </summary>
        public override IBankAccount WithDefaultAccountingPlan(IAccountingPlan plan) =>
            new IbanAccount(
                this.Identification,
                this.Title,
                this.Description,
                this.BankId,
                this.BankBranch,
                this.Party,
                this.ImportPath,
                this.Validation,
                this.AccountingPlans,
                plan,
                this.Iban,
                this.Currency,
                this.OwnerName,
                this.OwnerAddress,
                this.GenerationOptions,
                this.AccountingOptions,
                this.EBankingUrl,
                this.DownloadsPath);

        public string Iban { get; }
        public string Currency { get; }
        public string OwnerName { get; }
        public IAddress OwnerAddress { get; }
        public IOrderGenerationOptions GenerationOptions { get; }
        public IAccountingOptions AccountingOptions { get; }
        /// <summary>
        /// This class only stores and copies the URL and the downloads path; it does nothing else
        /// with them.
        /// </summary>
        public string EBankingUrl { get; }
        public string DownloadsPath { get; }
    }
}
