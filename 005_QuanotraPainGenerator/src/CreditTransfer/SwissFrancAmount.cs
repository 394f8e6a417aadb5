/*
 * Fixes the currency of an amount to the Swiss franc code, so callers supply only the value.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using Quanotra.Pain.Generator.Tools;

    public sealed class SwissFrancAmount : SwissFrancOrEuroAmount
    {
        public SwissFrancAmount(AmountValue value)
                : base(value, CurrencyCode.SwissFranc)
        {
        }
    }
}
