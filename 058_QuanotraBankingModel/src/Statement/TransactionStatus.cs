/*
 * Lists the three states of a statement transaction, passed to both statement factories and to
 * WithStatus.
 */
namespace Quanotra.Banking.Model.Statement;

public enum TransactionStatus
{
    Pending,
    Reconciliated,
    Removed,
}
