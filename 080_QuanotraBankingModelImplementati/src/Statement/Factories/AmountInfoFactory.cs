/*
 * Creates AmountInfo objects through IAmountInfoFactory, passing the amount, the currency and the
 * optional original values straight through.
 */
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Statement.Factories;

namespace Quanotra.Banking.Model.Implementation.Statement.Factories
{
    internal class AmountInfoFactory : IAmountInfoFactory
    {
        public IAmountInfo Create(decimal amount,
                                  string currency,
                                  decimal? originalAmount = default(decimal?),
                                  string originalCurrency = default(string))
        {
            // Omitted original values arrive as null and are forwarded as null; no currency
            // conversion happens here.
            return new AmountInfo(amount, currency, originalAmount, originalCurrency);
        }
    }
}
