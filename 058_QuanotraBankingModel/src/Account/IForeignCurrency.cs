namespace Quanotra.Banking.Model.Account
{
    /// <summary>
    /// The IForeignCurrency interface
    /// </summary>
    public interface IForeignCurrency
    {
        /// <summary>
        /// Gets the name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the exchange rate
        /// </summary>
        decimal ExchangeRate { get; }
    }
}
