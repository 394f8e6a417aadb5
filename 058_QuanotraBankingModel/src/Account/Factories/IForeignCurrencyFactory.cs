using Quanotra.Banking.Base.Json;

namespace Quanotra.Banking.Model.Account.Factories
{
    /// <summary>
    /// The IForeignCurrencyFactory interface
    /// </summary>
    public interface IForeignCurrencyFactory : IJsonSerializable<IForeignCurrency>
    {
        /// <summary>
        /// Create a new IForeignCurrency instance
        /// </summary>
        /// <param name="name">The name</param>
        /// <param name="exchangeRate">The exchange rate</param>
        /// <returns>An instance of IForeignCurrency</returns>
        IForeignCurrency Create(string name, decimal exchangeRate);
    }
}
