/*
 * Abstract immutable base for bank accounts. It holds the fields that every account kind shares in
 * get-only properties, which only the constructor sets. The With methods are abstract, so each
 * subclass rebuilds a full copy of itself, keeps its own extra fields and changes one value.
 */
using System;
using System.Collections.Generic;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.Model.Implementation.Account
{
    internal abstract class BankAccount : IBankAccount
    {
        /// <summary>
        /// Each With method returns a new account and leaves this one unchanged. The result is
        /// typed IBankAccount, so a caller that needs subclass members must cast it.
        /// </summary>
        public abstract IBankAccount WithBank(Guid? bankId, IFinancialInstitution bankBranch);

        public abstract IBankAccount WithGeneratedParty();

        public abstract IBankAccount WithValidation(IValidationReport validation);

        public abstract IBankAccount WithAccountingPlans(IEnumerable<IAccountingPlan> plans);

        public abstract IBankAccount WithDefaultAccountingPlan(IAccountingPlan plan);

        /// <summary>
        /// Every argument is stored as given with no checks, so null is accepted for bankId and for
        /// any reference argument. The account type is supplied by the subclass constructor, not by
        /// outside callers.
        /// </summary>
        public BankAccount(
            Guid identification,
            BankAccountType type,
            string title,
            string description,
            Guid? bankId,
            IFinancialInstitution bankBranch,
            IParty party,
            string importPath,
            IValidationReport validation,
            IEnumerable<IAccountingPlan> accountingPlans,
            IAccountingPlan defaultAccountingPlan)
        {
            this.Identification = identification;
            this.Type = type;
            this.Title = title;
            this.Description = description;
            this.BankId = bankId;
            this.BankBranch = bankBranch;
            this.Party = party;
            this.ImportPath = importPath;
            this.Validation = validation;
            // The sequence is kept by reference, not copied, so a lazily evaluated sequence or a
            // collection changed later by the caller shows through this property.
            this.AccountingPlans = accountingPlans;
            this.DefaultAccountingPlan = defaultAccountingPlan;
        }

        public Guid Identification { get; }
        public BankAccountType Type { get; }
        public string Title { get; }
        public string Description { get; }
        public Guid? BankId { get; }
        public IFinancialInstitution BankBranch { get; }
        public IParty Party { get; }
        public string ImportPath { get; }
        public IValidationReport Validation { get; }
        public IEnumerable<IAccountingPlan> AccountingPlans { get; }
        public IAccountingPlan DefaultAccountingPlan { get; }
    }
}
