/*
 * Sets one custom management value on many statement transactions. Each entry is a pair whose
 * first item is a detail or transaction id and whose second is an optional transaction
 * identification. For each pair the transaction is fetched, and the matching detail, or the
 * transaction itself, gets the new value through ReconciliationHelper. A non-null result is
 * written with the engine's ModifyTransaction. Pairs are processed one after another in the
 * command's order, sharing one context whose piece-number counter is saved once at the end.
 */
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation;
using Quanotra.Banking.Model.Statement;
using System.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class ModifyReconciliationTransactionsCustomManagementCommandRunner : CommandRunner<ModifyReconciliationTransactionsCustomManagementCommand>
    {
        public override void Run()
        {
            var newBalanceCounter = new PieceNumberCounter(this.Command.UserConfig, this.Settings);
            var context = this.NewProcessingContext().WithPieceCounter(newBalanceCounter);
            this.Modify(context);
            // An exception on any pair ends the loop and skips Save, while the pairs before it
            // stay written.
            newBalanceCounter.Save();
        }

        private void Modify(ProcessingContext context)
        {
            var engine = this.EngineProvider.Get<Engine.Statement.IStatementEngine>();

            // No progress is dispatched and the Token is not consulted here, so the whole list
            // runs in one uninterrupted pass.
            foreach (var transactionId in this.Command.TransactionsIds)
            {
                // Item2 is the lookup key when not blank, else Item1. Example: (D7, T3) loads T3
                // and then edits detail D7, while (T3, empty) loads T3 by its own id.
                var transaction = engine.GetStatementTransaction(
                    this.Command.UserConfig,
                    !string.IsNullOrWhiteSpace(transactionId.Item2)
                        ? transactionId.Item2
                        : transactionId.Item1);

                // Transactions with details are edited at the detail level; transactions without
                // details are edited as a whole.
                if (transaction.Details != null && transaction.Details.Any())
                {
                    // First throws when no detail matches Item1, which aborts the remaining pairs.
                    var detail = transaction.Details.First(d => d.Identification == transactionId.Item1);
                    // Only custom management changes; every other field is carried over from the
                    // stored detail.
                    var newDetail = detail
                        .WithCustomManagement(this.Command.CustomManagement);
                    // The starting date setting is read again for each pair and passed along with
                    // the parent transaction's IBAN, booking date and value date.
                    var modifiedDetail = ReconciliationHelper.Instance.UpdateDetail(
                        context,
                        transaction.Iban,
                        detail,
                        newDetail,
                        this.Settings.Get("Reconciliation.StartingDate", false),
                        transaction.BookingDate,
                        transaction.ValueDate);

                    // A null result skips the write for this pair only; the loop continues with
                    // the next one.
                    if (modifiedDetail != null)
                    {
                        // Unlike the single-transaction runner, no custom piece number is set on
                        // the counter before this write. The pair's own ids are passed back so the
                        // engine updates the entry that was loaded.
                        engine.ModifyTransaction(
                            this.Command.UserConfig,
                            transactionId.Item1,
                            transactionId.Item2,
                            modifiedDetail.Type,
                            modifiedDetail.MatchingRule,
                            modifiedDetail.BvrNumber,
                            modifiedDetail.AccountingInfo.Management,
                            modifiedDetail.AccountingInfo.CustomManagement,
                            modifiedDetail.AccountingInfo.TransitAccount,
                            modifiedDetail.AccountingInfo.CustomTransitAccount,
                            modifiedDetail.AccountingInfo.AssetsAccount,
                            modifiedDetail.AccountingInfo.CustomAssetsAccount,
                            modifiedDetail.AccountingInfo.GroupNumber,
                            modifiedDetail.AccountingInfo.CustomGroupNumber,
                            modifiedDetail.AccountingInfo.PieceNumber,
                            modifiedDetail.AccountingInfo.CustomPieceNumber,
                            modifiedDetail.AccountingInfo.CustomAccountingLabel,
                            modifiedDetail.AccountingInfo.SynthesizedAccountingLabel,
                            modifiedDetail.AccountingInfo.VatCode,
                            modifiedDetail.AccountingInfo.CustomVatCode,
                            modifiedDetail.AccountingInfo.VatRate,
                            modifiedDetail.AccountingInfo.CustomVatRate,
                            modifiedDetail.AccountingInfo.AnalyticCode,
                            modifiedDetail.AccountingInfo.CustomAnalyticCode,
                            modifiedDetail.AccountingInfo.AccountingTextType,
                            modifiedDetail.AccountingInfo.AccountingPeriod,
                            modifiedDetail.TemplateIdentification,
                            modifiedDetail.Validation);
                    }
                }
                else
                {
                    // Transaction-level counterpart: again only custom management changes.
                    var newTransaction = transaction
                        .WithCustomManagement(this.Command.CustomManagement);
                    // The helper receives the stored transaction, the starting date setting and
                    // the edited copy.
                    var updatedTransaction = ReconciliationHelper.Instance.UpdateTransaction(
                        context,
                        transaction,
                        this.Settings.Get("Reconciliation.StartingDate", false),
                        newTransaction);

                    // As in the detail branch, null skips the write for this pair.
                    if (updatedTransaction != null)
                    {
                        // The argument order matches the detail branch; keep both calls aligned
                        // when the engine signature changes.
                        engine.ModifyTransaction(
                            this.Command.UserConfig,
                            transactionId.Item1,
                            transactionId.Item2,
                            updatedTransaction.Type,
                            updatedTransaction.MatchingRule,
                            updatedTransaction.BvrNumber,
                            updatedTransaction.AccountingInfo.Management,
                            updatedTransaction.AccountingInfo.CustomManagement,
                            updatedTransaction.AccountingInfo.TransitAccount,
                            updatedTransaction.AccountingInfo.CustomTransitAccount,
                            updatedTransaction.AccountingInfo.AssetsAccount,
                            updatedTransaction.AccountingInfo.CustomAssetsAccount,
                            updatedTransaction.AccountingInfo.GroupNumber,
                            updatedTransaction.AccountingInfo.CustomGroupNumber,
                            updatedTransaction.AccountingInfo.PieceNumber,
                            updatedTransaction.AccountingInfo.CustomPieceNumber,
                            updatedTransaction.AccountingInfo.CustomAccountingLabel,
                            updatedTransaction.AccountingInfo.SynthesizedAccountingLabel,
                            updatedTransaction.AccountingInfo.VatCode,
                            updatedTransaction.AccountingInfo.CustomVatCode,
                            updatedTransaction.AccountingInfo.VatRate,
                            updatedTransaction.AccountingInfo.CustomVatRate,
                            updatedTransaction.AccountingInfo.AnalyticCode,
                            updatedTransaction.AccountingInfo.CustomAnalyticCode,
                            updatedTransaction.AccountingInfo.AccountingTextType,
                            updatedTransaction.AccountingInfo.AccountingPeriod,
                            updatedTransaction.TemplateIdentification,
                            updatedTransaction.Validation);
                    }
                }
            }
        }
    }
}
