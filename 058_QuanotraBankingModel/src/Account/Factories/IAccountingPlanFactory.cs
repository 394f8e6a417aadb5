using Quanotra.Banking.Base.Json;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Account.Factories
{
    /// <summary>
    /// The IAccountingPlanFactory interface
    /// </summary>
    public interface IAccountingPlanFactory : IJsonSerializable<IAccountingPlan>
    {
        /// <summary>
        /// Create a new IAccountingPlan instance
        /// </summary>
        /// <param name="templateIdentification">The identification of the template</param>
        /// <param name="assets">The assets</param>
        /// <param name="cash">The cash</param>
        /// <param name="transitUnknownDebits">The unknown debits</param>
        /// <param name="transitUnknownCredits">The unknown credits</param>
        /// <param name="transitIssuedDebits">The issued debits</param>
        /// <param name="transitIssuedSalaryDebits">The issued salary debits</param>
        /// <param name="charges">The charges</param>
        /// <param name="positiveInterests">The positive interests</param>
        /// <param name="negativeInterests">The negative interests</param>
        /// <param name="rules">The user defined rules</param>
        /// <returns>An instance of IIbanAccountingPlan</returns>
        IIbanAccountingPlan CreateIban(string templateIdentification, IAccountingSettings assets, IAccountingSettings cash, IAccountingSettings transitUnknownDebits, IAccountingSettings transitUnknownCredits, IAccountingSettings transitIssuedDebits, IAccountingSettings transitIssuedSalaryDebits, IAccountingSettings charges, IAccountingSettings positiveInterests, IAccountingSettings negativeInterests, IEnumerable<ITransactionRule> rules);

        /// <summary>
        /// Create a new IAccountingPlan instance
        /// </summary>
        /// <param name="templateIdentification">The identification of the template</param>
        /// <param name="transitIssuedCredits">The issued credits</param>
        /// <returns>An instance of IBvrAccountingPlan</returns>
        IBvrAccountingPlan CreateBvr(string templateIdentification, IAccountingSettings transitIssuedCredits);
    }
}
