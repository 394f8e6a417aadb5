/*
 * Declares a factory building an IBalance from optional opening and closing amounts in one
 * currency.
 */
namespace Quanotra.Banking.Model.Statement.Factories;

public interface IBalanceFactory
{
    IBalance Create(
        decimal? openingAmount,
        decimal? closingAmount,
        string currency
    );
}
