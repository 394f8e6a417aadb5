/*
 * Declares a factory that builds one IStatementTransactionDetail from its status, type, credit
 * flag, bank codes, counterparty, amount, charges, payment references and remittance data. It
 * takes no accounting info, template or validation, which the detail only receives through its
 * With methods.
 */
using Quanotra.Banking.Model.Payment;

namespace Quanotra.Banking.Model.Statement.Factories;

public interface IStatementTransactionDetailFactory
{
    IStatementTransactionDetail Create(
        string identification,
        TransactionStatus status,
        TransactionType type,
        string matchingRule,
        bool isCredit,
        IBankTransactionCodes transactionCodes,
        IParty counterParty,
        IAmountInfo amount,
        IAmountInfo charges,
        string bvrNumber,
        string qrIban,
        IRemittanceInformation remittanceInformation,
        string additionalInformation
    );
}
