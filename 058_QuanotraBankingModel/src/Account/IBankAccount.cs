using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Validation;
using System.Collections.Generic;
using System;

namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// A bank account that is treated as immutable. Each With method returns a modified copy and
    /// leaves the current instance unchanged, so callers must keep the returned value.
    /// </summary>
    public interface IBankAccount
    {
        /// <summary>
        /// Create a copy of this instance using the given bank party
        /// </summary>
        /// <param name="bankId">The bank identification</param>
        /// <param name="bankBranch">The bank party</param>
        /// <returns>Create a copy of this instance using the given bank identification and the given financial institution</returns>
        IBankAccount WithBank(Guid? bankId, IFinancialInstitution bankBranch);

        /// <summary>
        /// Create a copy of this instance wit a new party
        /// </summary>
        /// <returns></returns>
        IBankAccount WithGeneratedParty();

        /// <summary>
        /// Create a copy of this instance using the given validation report
        /// </summary>
        /// <param name="validation">The validation report</param>
        /// <returns>A copy of this instance with the given validation</returns>
        IBankAccount WithValidation(IValidationReport validation);

        /// <summary>
        /// Create a copy of this instance using the given plans
        /// </summary>
        /// <param name="plans">List of accounting plans</param>
        /// <returns>A copy of this instance using the given accounting plans</returns>
        IBankAccount WithAccountingPlans(IEnumerable<IAccountingPlan> plans);

        /// <summary>
        /// Create a copy of this instance using the given default accounting plan
        /// </summary>
        /// <param name="plan">The accounting plan</param>
        /// <returns>A copy of this instance using the given default accounting plan</returns>
        IBankAccount WithDefaultAccountingPlan(IAccountingPlan plan);

        /// <summary>
        /// Gets the unique identification
        /// </summary>
        Guid Identification { get; }

        /// <summary>
        /// Gets the account type
        /// </summary>
        BankAccountType Type { get; }

        /// <summary>
        /// Gets the title
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Gets the user defined description
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the bank identification
        /// </summary>
        Guid? BankId { get; }

        /// <summary>
        /// Gets the financial institution
        /// </summary>
        IFinancialInstitution BankBranch { get; }

        /// <summary>
        /// Gets the refered party
        /// </summary>
        IParty Party { get; }

        /// <summary>
        /// Gets the path of the account's folder on the file system where all financial data were been saved.
        /// </summary>
        string ImportPath { get; }

        /// <summary>
        /// Gets the last validation report
        /// </summary>
        IValidationReport Validation { get; }

        /// <summary>
        /// Gets the list of user accounting plans
        /// </summary>
        IEnumerable<IAccountingPlan> AccountingPlans { get; }

        /// <summary>
        /// Gets the default user accounting plan
        /// </summary>
        IAccountingPlan DefaultAccountingPlan { get; }
    }
}
