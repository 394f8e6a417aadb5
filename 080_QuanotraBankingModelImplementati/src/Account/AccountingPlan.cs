/*
 * Immutable accounting plans: an abstract base stores the template identification and the bank
 * account type, and each concrete plan fixes its own type. Changing the template identification
 * produces a fresh copy rather than altering the plan.
 */
using Quanotra.Banking.Model.Account;

namespace Quanotra.Banking.Model.Implementation.Account
{
    internal abstract class AccountingPlan : IAccountingPlan
    {
        protected AccountingPlan(string templateIdentification, BankAccountType type)
        {
            this.TemplateIdentification = templateIdentification;
            this.Type = type;
        }
        #region Public properties
        public string TemplateIdentification { get; }
        public BankAccountType Type { get; }
        /// <summary>
        /// Properties have no setters, so every subclass must return a new instance of its own type
        /// that carries all of its extra fields.
        /// </summary>
        public abstract IAccountingPlan WithTemplateIdentification(string templateId);
        #endregion
    }

    internal class BvrAccountingPlan : AccountingPlan, IBvrAccountingPlan
    {
        #region Constructors
        public BvrAccountingPlan(
            string templateIdentification,
            IAccountingSettings transitIssuedCredits) :
            base(templateIdentification, BankAccountType.Bvr)
        {
            this.TransitIssuedCredits = transitIssuedCredits;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// TransitIssuedCredits is passed on by reference, and the type stays Bvr because this
        /// constructor always hands BankAccountType.Bvr to the base.
        /// </summary>
        public override IAccountingPlan WithTemplateIdentification(string templateId) => new BvrAccountingPlan(templateId, this.TransitIssuedCredits);
        #endregion

        #region Public Properties
        public IAccountingSettings TransitIssuedCredits { get; }
        #endregion
    }
}
