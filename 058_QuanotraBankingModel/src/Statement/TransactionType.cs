/*
 * Classifies a transaction. The unknown and issued kinds come in debit and credit pairs, beside
 * single kinds for charges, interest, cash and corrections.
 */
namespace Quanotra.Banking.Model.Statement;

public enum TransactionType
{
    UnknownDebit,
    UnknownCredit,
    IssuedDebit,
    IssuedCredit,
    IssuedSalaryDebit,
    Charges,
    PositiveInterests,
    NegativeInterests,
    CashDeposit,
    CashWithdrawal,
    Correction,
}
