/*
 * An amount and its currency, with an optional original amount and original currency.
 */
namespace Quanotra.Banking.Model.Statement
{
    public interface IAmountInfo
    {
        decimal Amount { get; }

        string Currency { get; }

        decimal? OriginalAmount { get; }

        string OriginalCurrency { get; }
    }
}
