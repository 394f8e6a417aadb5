/*
 * Reconciles statement transactions and publishes the resulting exchange files. Run stops unless
 * the "Reconciliation.Enabled" setting is exactly "true", then requires a mandate. It gathers (id,
 * parent id) pairs either from every pending transaction or from the command's selection, and
 * hands them to PersistExchangeFiles, which updates the store, writes exchange files next to the
 * user's file and synchronizes. Items blocked by validation errors are counted instead of
 * reconciled, and a nonzero count becomes one warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quanotra.Amandine.Mandate.Editor;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Responses;
using Quanotra.Banking.Api.Responses.Enumerations;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Statement;
using Quanotra.Banking.Model.Statement;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Base;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class ReconciliateCommandRunner : CommandRunner<ReconciliateCommand>
    {
        public override void Run()
        {
            var processingContext = NewProcessingContext();

            // Any other value, including an absent setting, returns here before the mandate is
            // loaded, so nothing is written and no warning is sent.
            if (this.Settings.Get("Reconciliation.Enabled", false) != "true")
            {
                return;
            }

            var mandate = MandateHelper.Instance.LoadMandate(processingContext, this.Command.UserConfig.Issuer, true);
            // Checking the mandate up front makes a missing mandate fail before any transaction is
            // reconciled.
            if (mandate is null)
            {
                throw new SynchroException("No mandate has been found", SynchroException.Errors.NoMandate);
            }

            var (transactionsIds, uncompleted) = this.Command.All
                ? this.ReconciliateAll()
                : this.ReconciliateSelected();

            this.PersistExchangeFiles(processingContext, mandate, transactionsIds);
            
            // The count is sent as an invariant-culture string, so three blocked items give "3".
            if (uncompleted > 0)
            {
                this.DispatchWarning(WarningCode.TransactionsWithErrors, uncompleted.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Returns the pairs to reconcile and the number of blocked items. A transaction without
        /// details is reconciled whole with a null parent; otherwise only its Pending details are
        /// taken, each paired with the parent id. Example: transaction T with a valid pending D1, a
        /// pending D2 with errors that is neither excluded nor kept, and a non-pending D3 yields
        /// [(D1, T)] and a count of 1.
        /// </summary>
        private Tuple<IEnumerable<Tuple<string, string>>, int> ReconciliateAll()
        {
            var uncompleted = 0;
            var statementEngine = EngineProvider.Get<IStatementEngine>();
            var transactionsIds = new List<Tuple<string, string>>();

            // A blank Iban selects all of the user's pending transactions; otherwise only that
            // account's.
            var ptransactions = string.IsNullOrWhiteSpace(this.Command.Iban)
                ? statementEngine.GetPendingStatementTransactions(this.Command.UserConfig)
                : statementEngine.GetPendingStatementTransactionsFromIban(this.Command.UserConfig, this.Command.Iban);

            foreach (var transaction in ptransactions)
            {
                if (transaction.Details is null || !transaction.Details.Any())
                {
                    // An item with errors that IsExcludedOrKeeped accepts is not counted; it falls
                    // through and is still added unless its management is Excluded.
                    if (transaction.Validation?.Errors?.Any() == true && !transaction.AccountingInfo.IsExcludedOrKeeped())
                    {
                        uncompleted += 1; 
                        continue;
                    }
                    
                    // Excluded items are skipped without being reconciled or counted.
                    if (transaction.AccountingInfo.CustomManagement != CustomTransactionManagement.Excluded)
                    {
                        transactionsIds.Add(new Tuple<string, string>(transaction.Identification, null));
                        
                    }
                }
                else
                {
                    foreach (var detail in transaction.Details.Where(detail => detail.Status == TransactionStatus.Pending).ToList())
                    {
                        if (detail.Validation?.Errors?.Any() == true && !detail.AccountingInfo.IsExcludedOrKeeped())
                        {
                            uncompleted += 1;
                            continue;
                        }
                        
                        if (detail.AccountingInfo.CustomManagement != CustomTransactionManagement.Excluded)
                        {
                            transactionsIds.Add(new Tuple<string, string>(detail.Identification, transaction.Identification));
                        }
                    }
                }
            }

            return new Tuple<IEnumerable<Tuple<string, string>>, int>(transactionsIds, uncompleted);
        }

        /// <summary>
        /// Same result shape as ReconciliateAll, built from the command's (id, parent id) pairs.
        /// Pairs with a blank parent become groups with an empty child list, the rest are grouped
        /// by parent, so [(A, null), (B, P), (C, P)] gives (A, []) and (P, [B, C]). Each group
        /// costs one GetStatementTransaction lookup.
        /// </summary>
        private Tuple<IEnumerable<Tuple<string, string>>, int> ReconciliateSelected()
        {
            var uncompleted = 0;
            var statementEngine = EngineProvider.Get<IStatementEngine>();
            var transactionsIds = new List<Tuple<string, string>>();

            var ids = this.Command.TransactionsIds.Where(ids => string.IsNullOrWhiteSpace(ids.Item2)).Select(ids => ids.Item1).Select(id => new Tuple<string, IEnumerable<string>>(id, new List<string>()));
            var ids2 = this.Command.TransactionsIds.Where(ids => !string.IsNullOrWhiteSpace(ids.Item2)).GroupBy(ids => ids.Item2).Select(group => new Tuple<string, IEnumerable<string>>(group.Key, group.Select(item => item.Item1)));

            foreach (var idsGroup in ids.Concat(ids2).ToList())
            {
                var transaction = statementEngine.GetStatementTransaction(this.Command.UserConfig, idsGroup.Item1);
                // An empty child list means the id was chosen as a whole transaction, checked and
                // added like a detail-less one in ReconciliateAll.
                if (!idsGroup.Item2.Any())
                {                  
                    if (transaction.Validation?.Errors?.Any() == true && !transaction.AccountingInfo.IsExcludedOrKeeped())
                    {
                        uncompleted += 1;
                        continue;
                    }
                    
                    if (transaction.AccountingInfo.CustomManagement != CustomTransactionManagement.Excluded)
                    {
                        transactionsIds.Add(new Tuple<string, string>(transaction.Identification, null));
                    }
                }
                else
                {
                    // Details are picked by id alone, with no status filter; selected ids that
                    // match no detail of the parent are ignored.
                    foreach (var detail in transaction.Details.Where(detail => idsGroup.Item2.Contains(detail.Identification)).ToList())
                    {
                        if (detail.Validation?.Errors?.Any() == true && !detail.AccountingInfo.IsExcludedOrKeeped())
                        {
                            uncompleted += 1;
                            continue;
                        }
                        
                        if (detail.AccountingInfo.CustomManagement != CustomTransactionManagement.Excluded)
                        {
                            transactionsIds.Add(new Tuple<string, string>(detail.Identification, transaction.Identification));
                        }
                    }
                }
            }

            return new Tuple<IEnumerable<Tuple<string, string>>, int>(transactionsIds, uncompleted);
        }

        /// <summary>
        /// The companion path swaps the extension of the user's file path, so "dir/books.dat"
        /// becomes "dir/books.crb". The store update runs first, then exchange files are collected
        /// using the "Reconciliation.StartingDate" setting and each is written into the same
        /// directory under its own name.
        /// </summary>
        private void PersistExchangeFiles(ProcessingContext context, IAmandineMandateInfo mandate, IEnumerable<Tuple<string, string>> transactionIds)
        {
            var statementEngine = EngineProvider.Get<IStatementEngine>();
            var fileSystem = Base.InterfaceProvider.Provide<IFileSystem>();
            var fileWriter = Base.InterfaceProvider.Provide<IFileWriter>();

            var crbDirectory = fileSystem.GetDirectoryName(this.Command.UserConfig.FilePath);
            var crbFileName = fileSystem.GetFileNameWithoutExtension(this.Command.UserConfig.FilePath) + ".crb";
            var crbFilePath = fileSystem.CombinePath(crbDirectory, crbFileName);

            // Called even with an empty list, after which exchange files are still gathered and
            // written.
            statementEngine.ReconciliateTransactions(this.Command.UserConfig, transactionIds.ToArray());

            var exchangesFiles = statementEngine
                .GetCrbManager()
                .GetExchangeFiles(crbFilePath, this.Settings.Get("Reconciliation.StartingDate", false), false, false)
                .ToList();
            foreach (var file in exchangesFiles)
            {
                fileWriter.Write(this.Command.UserConfig, fileSystem.CombinePath(crbDirectory, file.FileName), file.Content);
            }

            // Synchronization with the command's URL happens only when at least one exchange file
            // was produced.
            if (exchangesFiles.Any())
            {
                SynchroHelper.Instance.Synchronize(context, this.Command.SynchroUrl, mandate, false);
            }
        }
    }
}
