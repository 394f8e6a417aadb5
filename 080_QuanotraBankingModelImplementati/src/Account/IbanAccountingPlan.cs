/*
 * Immutable accounting plan for IBAN accounts. Besides a template id, it holds accounting settings
 * for assets, cash, four transit cases, charges, and positive and negative interests, plus a
 * sequence of transaction rules. WithTemplateIdentification returns a copy with a new template id
 * and shares every other value with the original.
 */
using System.Collections.Generic;
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Model.Implementation.Account
{
    /// <summary>
    /// Accounting plan for IBAN accounts. Its type is always BankAccountType.Iban, because the base
    /// constructor is given that value whatever the caller passes.
    /// </summary>
    internal class IbanAccountingPlan : AccountingPlan, IIbanAccountingPlan
    {
        /// <summary>
        /// Settings are stored as passed with no null checks. The rules sequence is kept by
        /// reference, so if a caller later changes the underlying collection, this plan's Rules
        /// change too.
        /// </summary>
        public IbanAccountingPlan(string templateIdentification,
            IAccountingSettings assets,
            IAccountingSettings cash,
            IAccountingSettings transitUnknownDebits,
            IAccountingSettings transitUnknownCredits,
            IAccountingSettings transitIssuedDebits,
            IAccountingSettings transitIssuedSalaryDebits,
            IAccountingSettings charges,
            IAccountingSettings positiveInterests,
            IAccountingSettings negativeInterests,
            IEnumerable<ITransactionRule> rules) : base(templateIdentification, BankAccountType.Iban)
        {
            this.Assets = assets;
            this.Cash = cash;
            this.TransitUnknownDebits = transitUnknownDebits;
            this.TransitUnknownCredits = transitUnknownCredits;
            this.TransitIssuedDebits = transitIssuedDebits;
            this.TransitIssuedSalaryDebits = transitIssuedSalaryDebits;
            this.Charges = charges;
            this.PositiveInterests = positiveInterests;
            this.NegativeInterests = negativeInterests;
            this.Rules = rules;
        }

        /// <summary>
        /// The copy reuses the same settings objects and rules sequence rather than duplicating
        /// them, so the two plans differ only in template id.
        /// </summary>
        public override IAccountingPlan WithTemplateIdentification(string templateId) =>
            new IbanAccountingPlan(
                templateId,
                this.Assets,
                this.Cash,
                this.TransitUnknownDebits,
                this.TransitUnknownCredits,
                this.TransitIssuedDebits,
                this.TransitIssuedSalaryDebits,
                this.Charges,
                this.PositiveInterests,
                this.NegativeInterests,
                this.Rules);
        public IAccountingSettings Assets { get; }
        public IAccountingSettings Cash { get; }
        public IAccountingSettings TransitUnknownDebits { get; }
        public IAccountingSettings TransitUnknownCredits { get; }
        public IAccountingSettings TransitIssuedDebits { get; }
        public IAccountingSettings TransitIssuedSalaryDebits { get; }
        public IAccountingSettings Charges { get; }
        public IAccountingSettings PositiveInterests { get; }
        public IAccountingSettings NegativeInterests { get; }
        public IEnumerable<ITransactionRule> Rules { get; }
    }
}
