/*
 * Immutable opening and closing amounts that share one currency; either amount may be null, which
 * keeps a missing value distinct from zero.
 */
using Quanotra.Banking.Model.Statement;

namespace Quanotra.Banking.Model.Implementation.Statement
{
    internal class Balance
        : IBalance
    {
        public Balance(decimal? openingAmount, decimal? closingAmount, string currency)
        {
            OpeningAmount = openingAmount;
            ClosingAmount = closingAmount;
            Currency = currency;
        }

        public decimal? OpeningAmount
        {
            get;
        }

        public decimal? ClosingAmount
        {
            get;
        }

        public string Currency
        {
            get;
        }
    }
}
