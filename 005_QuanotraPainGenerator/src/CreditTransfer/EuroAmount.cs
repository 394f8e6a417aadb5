/*
 * Fixes the currency of an amount to the euro code, so callers supply only the value.
 */
namespace Quanotra.Pain.Generator.CreditTransfer
{
    using Quanotra.Pain.Generator.Tools;

    public sealed class EuroAmount : SwissFrancOrEuroAmount
    {
        public EuroAmount(AmountValue value)
                : base(value, CurrencyCode.Euro)
        {
        }
    }
}
