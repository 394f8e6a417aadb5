/*
 * Models a payment-slip account as an immutable subclass of BankAccount. It adds a slip number, a
 * QR-IBAN, a link to an IBAN account, a file prefix, a reference format and beneficiary details.
 * Every change goes through a With method that calls the full seventeen-value constructor with one
 * or two values replaced, so the original is never modified. WithGeneratedParty is the one method
 * with logic: it resolves account and party factories from InterfaceProvider and builds the Party
 * from the slip number, the beneficiary and the bank branch.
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
    /// Payment-slip account. Type is always BankAccountType.Bvr. It links to an IBAN account
    /// through IbanAccountId and carries a beneficiary rather than an owner.
    /// </summary>
    internal class BvrAccount : BankAccount, IBvrAccount
    {
        /// <summary>
        /// Callers pass everything except the account type, which is fixed here. No argument is
        /// checked, and party is stored as given rather than derived from BvrNumber or the
        /// beneficiary fields.
        /// </summary>
        public BvrAccount(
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
            string bvrNumber,
            string qrIban,
            System.Guid ibanAccountId,
            string cresusFilePrefix,
            IBvrReferenceFormat referenceFormat,
            string beneficiaryName,
            IAddress beneficiaryAddress) : base(
            identification,
            BankAccountType.Bvr,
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
            this.BvrNumber = bvrNumber;
            this.QrIban = qrIban;
            this.IbanAccountId = ibanAccountId;
            this.CresusFilePrefix = cresusFilePrefix;
            this.ReferenceFormat = referenceFormat;
            this.BeneficiaryName = beneficiaryName;
            this.BeneficiaryAddress = beneficiaryAddress;
        }

        /// <summary>
        /// Copies every field and swaps only the QR-IBAN. Party is left as it was, since a
        /// generated party is built from BvrNumber, not QrIban.
        /// </summary>
        public IBvrAccount WithQrIban(string qrIban) =>
            new BvrAccount(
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
                this.BvrNumber,
                qrIban,
                this.IbanAccountId,
                this.CresusFilePrefix,
                this.ReferenceFormat,
                this.BeneficiaryName,
                this.BeneficiaryAddress);

        /// <summary>
        /// Only the number changes; Party still holds the account built from the previous number.
        /// Call WithGeneratedParty on the result when the party must reflect the new number.
        /// </summary>
        public IBvrAccount WithBvrNumber(string bvrNumber) =>
            new BvrAccount(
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
                bvrNumber,
                this.QrIban,
                this.IbanAccountId,
                this.CresusFilePrefix,
                this.ReferenceFormat,
                this.BeneficiaryName,
                this.BeneficiaryAddress);

        /// <summary>
        /// Bank id and branch are replaced together. A party generated earlier was built with the
        /// old BankBranch and keeps it until WithGeneratedParty runs again.
        /// </summary>
        public override IBankAccount WithBank(Guid? bankId, IFinancialInstitution bankBranch) =>
            new BvrAccount(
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
                this.BvrNumber,
                this.QrIban,
                this.IbanAccountId,
                this.CresusFilePrefix,
                this.ReferenceFormat,
                this.BeneficiaryName,
                this.BeneficiaryAddress);

        /// <summary>
        /// Builds a fresh party from the current BvrNumber, BeneficiaryName, BeneficiaryAddress and
        /// BankBranch, and returns a copy that holds it. The previous Party is discarded. Calling
        /// the method twice asks the factories twice rather than reusing the earlier result.
        /// </summary>
        public override IBankAccount WithGeneratedParty()
        {
            // The factories are looked up on each call instead of being held in a field, which
            // keeps the account a plain value. They must be obtainable from InterfaceProvider
            // whenever this runs.
            var accounts = InterfaceProvider.Provide<IAccountFactory>();
            var parties = InterfaceProvider.Provide<IPartyFactory>();
            // The party's account is derived from the slip number, not from QrIban or the linked
            // IBAN account.
            var account = accounts.CreateFromNumber(this.BvrNumber);
            var party = parties.Create(
                this.BeneficiaryName,
                this.BeneficiaryAddress,
                account,
                this.BankBranch);
            // Only Party differs from this instance; every other value, Validation included, is
            // carried over.
            return new BvrAccount(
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
                this.BvrNumber,
                this.QrIban,
                this.IbanAccountId,
                this.CresusFilePrefix,
                this.ReferenceFormat,
                this.BeneficiaryName,
                this.BeneficiaryAddress);
        }

        /// <summary>
        /// Replaces the report only. Nothing here reruns validation, so the report describes
        /// whatever state the caller validated.
        /// </summary>
        public override IBankAccount WithValidation(IValidationReport validation) =>
            new BvrAccount(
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
                this.BvrNumber,
                this.QrIban,
                this.IbanAccountId,
                this.CresusFilePrefix,
                this.ReferenceFormat,
                this.BeneficiaryName,
                this.BeneficiaryAddress);

        /// <summary>
        /// The new sequence is stored as passed while DefaultAccountingPlan is kept. The copy can
        /// therefore name a default that is not among the new plans unless
        /// WithDefaultAccountingPlan is also applied.
        /// </summary>
        public override IBankAccount WithAccountingPlans(IEnumerable<IAccountingPlan> plans) =>
            new BvrAccount(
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
                this.BvrNumber,
                this.QrIban,
                this.IbanAccountId,
                this.CresusFilePrefix,
                this.ReferenceFormat,
                this.BeneficiaryName,
                this.BeneficiaryAddress);

        /// <summary>
        /// Sets the default without checking that it appears in AccountingPlans.
        /// </summary>
        public override IBankAccount WithDefaultAccountingPlan(IAccountingPlan plan) =>
            new BvrAccount(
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
                this.BvrNumber,
                this.QrIban,
                this.IbanAccountId,
                this.CresusFilePrefix,
                this.ReferenceFormat,
                this.BeneficiaryName,
                this.BeneficiaryAddress);

        public string BvrNumber { get; }
        public string QrIban { get; }
        /// <summary>
        /// The linked IBAN account is held only as an id, and none of the With methods in this
        /// class changes it.
        /// </summary>
        public Guid IbanAccountId { get; }
        public string CresusFilePrefix { get; }
        public IBvrReferenceFormat ReferenceFormat { get; }
        public string BeneficiaryName { get; }
        public IAddress BeneficiaryAddress { get; }
    }
}
