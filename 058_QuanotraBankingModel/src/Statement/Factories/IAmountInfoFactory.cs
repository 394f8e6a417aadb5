/*
 * Declares a factory for IAmountInfo whose original amount and currency may be left out,
 * defaulting to null.
 */
namespace Quanotra.Banking.Model.Statement.Factories;

public interface IAmountInfoFactory
{
    IAmountInfo Create(
        decimal amount,
        string currency,
        decimal? originalAmount = null,
        string originalCurrency = null
    );
}
