/*
 * Opening and closing amounts, each nullable, in one currency.
 */
namespace Quanotra.Banking.Model.Statement
{
    public interface IBalance
    {
        decimal? OpeningAmount { get; }

        decimal? ClosingAmount { get; }

        string Currency { get; }
    }
}
