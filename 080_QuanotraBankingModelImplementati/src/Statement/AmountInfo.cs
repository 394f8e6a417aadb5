/*
 * Immutable holder for an amount and its currency, plus an optional original amount and currency
 * that default to null when not given; nothing checks the currencies or ties them together.
 */
using Quanotra.Banking.Model.Statement;

namespace Quanotra.Banking.Model.Implementation.Statement
{
    internal class AmountInfo
        : IAmountInfo
    {
        public AmountInfo(decimal amount, string currency, decimal? originalAmount = null, string originalCurrency = null)
        {
            Amount = amount;
            Currency = currency;
            OriginalAmount = originalAmount;
            OriginalCurrency = originalCurrency;
        }

        public decimal Amount
        {
            get;
        }

        public string Currency
        {
            get;
        }

        public decimal? OriginalAmount
        {
            get;
        }

        public string OriginalCurrency
        {
            get;
        }
    }
}
