/*
 * Hands statement validation straight to the Validate methods of the transaction and the
 * transaction detail. It forwards the account, accounting plans and templates unchanged and
 * returns their report as is.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Business.Implementation.Statement.Validation;
using Quanotra.Banking.Business.Statement;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Validation;

namespace Quanotra.Banking.Business.Implementation.Statement
{
    /// <summary>
    /// Checks statement transactions and their details against the account's accounting plan
    /// through the StatementValidators rules.
    /// </summary>
    internal class StatementValidator : IStatementValidator
    {
        public IValidationReport ValidateTransaction(IUserConfig config, IStatementTransaction transaction, IIbanAccount ibanAccount, IIbanAccountingPlan ibanPlan, IBvrAccount bvrAccount, IBvrAccountingPlan bvrPlan, IEnumerable<IAccountingPlanTemplate> templates)
        {
            return transaction.Validate(ibanAccount, ibanPlan, bvrAccount, bvrPlan, templates);
        }

        /// <summary>
        /// Detail checks also receive the parent transaction's IBAN, booking date and value date,
        /// passed in from the caller alongside the detail.
        /// </summary>
        public IValidationReport ValidateDetail(IUserConfig config, IStatementTransactionDetail detail, string transactionIban, IIbanAccount ibanAccount, IIbanAccountingPlan ibanPlan, IBvrAccount bvrAccount, IBvrAccountingPlan bvrPlan, DateTime? bookingDate, DateTime? valueDate, IEnumerable<IAccountingPlanTemplate> templates)
        {
            return detail.Validate(transactionIban, ibanAccount, ibanPlan, bvrAccount, bvrPlan, bookingDate, valueDate, templates);
        }
    }
}
