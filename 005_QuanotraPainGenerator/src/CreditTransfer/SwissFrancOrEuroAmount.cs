/*
 * Common abstract base for the Swiss franc and euro amounts. It passes the value and currency
 * straight to Amount.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using Quanotra.Pain.Generator.Tools;

    public abstract class SwissFrancOrEuroAmount : Amount
    {
        public SwissFrancOrEuroAmount(AmountValue value, CurrencyCode currency)
                : base(value, currency)
        {
        }
    }
}
