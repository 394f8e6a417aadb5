/*
 * Builds IStatementTransactionDetail values as StatementTransactionDetail objects from caller
 * data, adding a fixed accounting setup, no template and a new ValidationReport.
 */
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Implementation.Validation;
using Quanotra.Banking.Model.Payment;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Statement.Factories;

namespace Quanotra.Banking.Model.Implementation.Statement.Factories
{
    internal class StatementTransactionDetailFactory
        : IStatementTransactionDetailFactory
    {
        public IStatementTransactionDetail Create(string identification, TransactionStatus status, TransactionType type, string matchingRule, bool isCredit, IBankTransactionCodes transactionCodes, IParty counterParty, IAmountInfo amount, IAmountInfo charges, string bvrNumber, string qrIban, IRemittanceInformation remittanceInformation, string additionalInformation)
        {
            // Each call creates its own AccountingInfo and ValidationReport, so details never
            // share them. The AccountingInfo gets Accounted, Automatic and Communication text,
            // 0.1m as its thirteenth argument and null elsewhere, the same values
            // StatementTransactionFactory uses.
            return new StatementTransactionDetail(identification, status, type, matchingRule, isCredit, transactionCodes, counterParty, amount, charges, bvrNumber, qrIban, remittanceInformation, additionalInformation, new AccountingInfo(TransactionManagement.Accounted, CustomTransactionManagement.Automatic, null, null, null, null, null, null, null, null, null, null, 0.1m, null, null, null, null, null, AccountingTextType.Communication, null), templateIdentification: null, validation: new ValidationReport());
        }
    }
}
