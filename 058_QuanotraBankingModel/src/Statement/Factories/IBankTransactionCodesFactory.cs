/*
 * Declares a factory building IBankTransactionCodes from domain, family and sub-family strings.
 */
namespace Quanotra.Banking.Model.Statement.Factories;

public interface IBankTransactionCodesFactory
{
    IBankTransactionCodes Create(
        string domain,
        string family,
        string subFamily);
}
