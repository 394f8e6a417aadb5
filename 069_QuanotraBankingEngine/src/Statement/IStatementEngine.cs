/*
 * Contract for stored statement transactions under an IUserConfig. Reconciliation is switched on
 * with a crb document id and switched off again. Transactions are reconciled, unreconciled,
 * removed, restored or deleted in batches, each identified by a pair of strings.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Model.Validation;
using System;
using System.Collections.Generic;

namespace Quanotra.Banking.Engine.Statement
{
    /// <summary>
    /// Read model of the statement transactions and their reconciliation.
    /// </summary>
    public interface IStatementEngine : IEngine
    {
        /// <summary>
        /// The only member that takes no IUserConfig; it hands out the ICrbManager that deals with
        /// crb document ids and files.
        /// </summary>
        ICrbManager GetCrbManager();
        void EnableReconciliation(IUserConfig config, string crbDocumentId);
        void DisableReconciliation(IUserConfig config);
        void ReconciliateTransactions(IUserConfig config, params Tuple<string, string>[] transactionIds);
        /// <summary>
        /// Overwrites a transaction's full accounting data in one call. Many values come as a plain
        /// and custom pair, such as vatCode and customVatCode, and a validation report is passed
        /// with them.
        /// </summary>
        void ModifyTransaction(IUserConfig config, string identification, string transactionIdentification, TransactionType transactionType, string matchingRule, string bvrNumber, TransactionManagement management, CustomTransactionManagement customManagement, string transitAccount, string customTransitAccount, string assetsAccount, string customAssetsAccount, string groupNumber, string customGroupNumber, string pieceNumber, string customPieceNumber, string customAccountingLabel, string synthesizedAccountingLabel, string vatCode, string customVatCode, decimal? vatRate, decimal? customVatRate, string analyticCode, string customAnalyticCode, AccountingTextType accountingTextType, string accountingPeriod, string templateIdentification, IValidationReport validation);
        void RemoveTransactions(IUserConfig config, params Tuple<string, string>[] transactionIds);
        void UnreconciliateTransactions(IUserConfig config, params Tuple<string, string>[] transactionIds);
        void RestoreTransactions(IUserConfig config, params Tuple<string, string>[] transactionIds);
        void DeleteTransactions(IUserConfig config, params Tuple<string, string>[] transactionIds);
        /// <summary>
        /// Reads take plain string ids, unlike the batch methods above, which take Tuple pairs.
        /// </summary>
        IStatementTransaction GetStatementTransaction(IUserConfig config, string transactionId);
        bool StatementTransactionExists(IUserConfig config, string transactionId);
        IEnumerable<IStatementTransaction> GetPendingStatementTransactions(IUserConfig config);
        IEnumerable<IStatementTransaction> GetStatementTransactions(IUserConfig config, string[] transactionIds);
        IEnumerable<IStatementTransaction> GetPendingStatementTransactionsFromIban(IUserConfig config, string iban);
    }
}
