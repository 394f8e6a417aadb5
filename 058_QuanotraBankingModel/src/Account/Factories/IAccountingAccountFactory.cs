using Quanotra.Banking.Base.Json;
using System.Collections.Generic;

namespace Quanotra.Banking.Model.Account.Factories
{
    /// <summary>
    /// The IAccountingAccountFactory interface
    /// </summary>
    public interface IAccountingAccountFactory : IJsonSerializable<IAccountingAccount>
    {
        /// <summary>
        /// Create a new IAccountingAccount instance
        /// </summary>
        /// <param name="number">The account number</param>
        /// <param name="category">The account balance category</param>
        /// <param name="names">The dict of names indexed by language</param>
        /// <param name="vatCode">The account vat code</param>
        /// <param name="analyticCode">The account analytical code</param>
        /// <param name="currency">The account currency</param>
        /// <param name="hash">The account hash</param>
        /// <returns>An instance of IAccountingAccount</returns>
        IAccountingAccount Create(string number, AccountingAccountCategory category, IDictionary<string, string> names, string vatCode, string analyticCode, string currency, string hash);
    }
}
