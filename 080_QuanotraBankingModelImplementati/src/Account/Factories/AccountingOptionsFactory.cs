/*
 * Creates AccountingOptions behind the IAccountingOptions interface.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
    internal sealed class AccountingOptionsFactory : Factory<IAccountingOptions, AccountingOptions>, IAccountingOptionsFactory
    {
        /// <summary>
        /// Forwards the nullable flag unchanged, so a null here reaches AccountingOptions as null
        /// and not as false.
        /// </summary>
        public IAccountingOptions Create(bool? ignoreReconciliation)
        {
            return new AccountingOptions(ignoreReconciliation);
        }
    }
}
