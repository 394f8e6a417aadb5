/*
 * Immutable holder for one nullable reconciliation flag, where null is kept as a third state
 * separate from true and false.
 */
using Quanotra.Banking.Model.Account;
namespace Quanotra.Banking.Model.Implementation.Account
{

    internal sealed class AccountingOptions : IAccountingOptions
    {
        public AccountingOptions(bool? ignoreReconciliation)
        {
            this.IgnoreReconciliation = ignoreReconciliation;
        }

        #region Public properties
        public bool? IgnoreReconciliation { get; }
        #endregion
    }
}
