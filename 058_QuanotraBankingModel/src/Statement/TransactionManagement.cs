/*
 * Lists how a transaction is treated in accounting: accounted, or excluded for one of three
 * reasons.
 */
namespace Quanotra.Banking.Model.Statement;

public enum TransactionManagement
{
    Accounted,
    ExcludedIgnored,
    ExcludedIbanIgnored,
    ExcludedStartingDate,
}
