/*
 * Creates AccountingPeriod objects from a number, a name and an optional start date.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

using System;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
    internal class AccountingPeriodFactory : Factory<IAccountingPeriod, AccountingPeriod>, IAccountingPeriodFactory
    {
        /// <summary>
        /// Passes a null startDate on as null and picks no default date.
        /// </summary>
        public IAccountingPeriod Create(string number, string name, DateTime? startDate)
        {
            return new AccountingPeriod(number, name, startDate);
        }
    }
}
