/*
 * Creates Balance objects through IBalanceFactory, forwarding the nullable opening and closing
 * amounts and the currency to the constructor unchanged.
 */
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Statement.Factories;

namespace Quanotra.Banking.Model.Implementation.Statement.Factories
{
    internal class BalanceFactory : IBalanceFactory
    {
        public IBalance Create(decimal? openingAmount, decimal? closingAmount, string currency)
        {
            return new Balance(openingAmount, closingAmount, currency);
        }
    }
}
