/*
 * Creates AccountingAccount instances behind the IAccountingAccount interface and passes every
 * argument straight to the constructor.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

using System.Collections.Generic;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
    internal class AccountingAccountFactory : Factory<IAccountingAccount, AccountingAccount>, IAccountingAccountFactory
    {
        /// <summary>
        /// Checks none of the values, including a null names dictionary or currency, and forwards
        /// all seven in the order the constructor takes them.
        /// </summary>
        public IAccountingAccount Create(string number,
            AccountingAccountCategory category,
            IDictionary<string, string> names,
            string vatCode,
            string analyticCode,
            string currency,
            string hash)
        {
            return new AccountingAccount(number, category, names, vatCode, analyticCode, currency, hash);
        }
    }
}
