/*
 * A bank transaction code in three parts: domain, family and sub-family.
 */
namespace Quanotra.Banking.Model.Statement
{
    public interface IBankTransactionCodes
    {
        string Domain { get; }

        string Family { get; }

        string SubFamily { get; }
    }
}
