/*
 * Creates ForeignCurrency objects from a name and an exchange rate.
 */
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Account.Factories;

namespace Quanotra.Banking.Model.Implementation.Account.Factories
{
    internal class ForeignCurrencyFactory : Factory<IForeignCurrency, ForeignCurrency>, IForeignCurrencyFactory
    {
        /// <summary>
        /// Forwards the rate as given and rejects neither zero nor negative values.
        /// </summary>
        public IForeignCurrency Create(string name, decimal exchangeRate)
        {
            return new ForeignCurrency(name, exchangeRate);
        }
    }
}
