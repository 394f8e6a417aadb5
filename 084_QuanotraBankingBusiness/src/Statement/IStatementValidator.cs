/*
 * Declares validation of a bank statement transaction, or one of its detail lines, against the
 * user's IBAN and BVR accounts, their accounting plans and templates, each giving a validation
 * report.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Validation;

using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Business.Statement
{
    public interface IStatementValidator
    {
        IValidationReport ValidateTransaction(IUserConfig config, IStatementTransaction transaction, IIbanAccount ibanAccount, IIbanAccountingPlan ibanPlan, IBvrAccount bvrAccount, IBvrAccountingPlan bvrPlan, IEnumerable<IAccountingPlanTemplate> templates);

        /// <summary>
        /// The parent transaction's IBAN and its booking and value dates are passed in alongside
        /// the detail, and either date may be null.
        /// </summary>
        IValidationReport ValidateDetail(IUserConfig config, IStatementTransactionDetail detail, String transactionIban, IIbanAccount ibanAccount, IIbanAccountingPlan ibanPlan, IBvrAccount bvrAccount, IBvrAccountingPlan bvrPlan, DateTime? bookingDate, DateTime? valueDate, IEnumerable<IAccountingPlanTemplate> templates);
    }
}
