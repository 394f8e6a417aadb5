/*
 * Applies one command's accounting edits to a single stored statement transaction. The transaction
 * is fetched by TransactionIdentification when that is given, else by Id. If it has details, the
 * detail whose Identification equals Id is edited; otherwise the transaction itself is. The edits
 * are layered as With… copies and passed to ReconciliationHelper together with the reconciliation
 * starting date setting. A non-null result is written back through the engine's ModifyTransaction.
 * A fresh piece-number counter travels with the context and is saved after the edit.
 */
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation;
using Quanotra.Banking.Model.Statement;
using System.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class ModifyReconciliationTransactionCommandRunner : CommandRunner<ModifyReconciliationTransactionCommand>
    {
        public override void Run()
        {
            var newBalanceCounter = new PieceNumberCounter(this.Command.UserConfig, this.Settings);
            var context = this.NewProcessingContext().WithPieceCounter(newBalanceCounter);
            this.Modify(context);
            // Save is reached whenever Modify completes without throwing, including when the
            // helper returned null and nothing was written.
            newBalanceCounter.Save();
        }

        private void Modify(ProcessingContext context)
        {
            var engine = this.EngineProvider.Get<Engine.Statement.IStatementEngine>();
            // A blank TransactionIdentification means Id names the transaction itself. Otherwise
            // Id names a detail inside the fetched transaction, which the detail branch below
            // relies on.
            var transaction = engine.GetStatementTransaction(
                this.Command.UserConfig,
                !string.IsNullOrWhiteSpace(this.Command.TransactionIdentification)
                    ? this.Command.TransactionIdentification
                    : this.Command.Id);

            // A null or empty Details collection sends the edit to the transaction level instead.
            if (transaction.Details != null && transaction.Details.Any())
            {
                // First throws InvalidOperationException when no detail has an Identification
                // equal to Id, so a detail-level edit needs a matching Id.
                var detail = transaction.Details.First(detail => detail.Identification == this.Command.Id);
                // All custom fields of the command are applied in one chain, so the edited copy
                // carries every one of them, not only the fields that changed.
                var newDetail = detail
                    .WithType(this.Command.TransactionType)
                    .WithBvrNumber(this.Command.BvrNumber)
                    .WithCustomManagement(this.Command.CustomManagement)
                    .WithCustomAccountingNumbers(this.Command.CustomTransitAccount, this.Command.CustomAssetsAccount)
                    .WithCustomGroupNumber(this.Command.CustomGroupNumber)
                    .WithCustomPieceNumber(this.Command.CustomPieceNumber)
                    .WithCustomCodes(this.Command.CustomVatCode, this.Command.CustomVatRate, this.Command.CustomAnalyticCode)
                    .WithCustomAccountingLabel(this.Command.CustomAccountingLabel)
                    .WithAccountingTextType(this.Command.AccountingTextType)
                    .WithAccountingPeriod(this.Command.AccountingPeriod);
                // The helper receives the original and the edited detail, plus the IBAN, booking
                // date and value date of the parent transaction and the starting date setting read
                // as text.
                var modifiedDetail = ReconciliationHelper.Instance.UpdateDetail(
                    context,
                    transaction.Iban,
                    detail,
                    newDetail,
                    this.Settings.Get("Reconciliation.StartingDate", false),
                    transaction.BookingDate,
                    transaction.ValueDate);

                // A null result means no write happens, and the custom piece number is not passed
                // to the counter either.
                if (modifiedDetail != null)
                {
                    // The custom piece number is registered on the shared counter before writing,
                    // so it is in place when Run calls Save on that counter.
                    context.PieceCounter.SetCustom(this.Command.CustomPieceNumber);
                    // Both the computed and the custom value of every accounting field are passed.
                    // Id and TransactionIdentification go back exactly as the command gave them,
                    // so the engine addresses the same detail that was loaded.
                    engine.ModifyTransaction(
                        this.Command.UserConfig,
                        this.Command.Id,
                        this.Command.TransactionIdentification,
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
                // Same edit chain as in the detail branch, applied to the whole transaction.
                var newTransaction = transaction
                    .WithType(this.Command.TransactionType)
                    .WithBvrNumber(this.Command.BvrNumber)
                    .WithCustomManagement(this.Command.CustomManagement)
                    .WithCustomAccountingNumbers(this.Command.CustomTransitAccount, this.Command.CustomAssetsAccount)
                    .WithCustomGroupNumber(this.Command.CustomGroupNumber)
                    .WithCustomPieceNumber(this.Command.CustomPieceNumber)
                    .WithCustomCodes(this.Command.CustomVatCode, this.Command.CustomVatRate, this.Command.CustomAnalyticCode)
                    .WithCustomAccountingLabel(this.Command.CustomAccountingLabel)
                    .WithAccountingTextType(this.Command.AccountingTextType)
                    .WithAccountingPeriod(this.Command.AccountingPeriod);
                // This overload takes the stored transaction and its edited copy; IBAN and dates
                // travel with the transaction itself.
                var updatedTransaction = ReconciliationHelper.Instance.UpdateTransaction(
                    context,
                    transaction,
                    this.Settings.Get("Reconciliation.StartingDate", false),
                    newTransaction);

                // As with details, a null result skips both the custom piece number and the write.
                if (updatedTransaction != null)
                {
                    context.PieceCounter.SetCustom(this.Command.CustomPieceNumber);
                    // The argument list mirrors the detail branch, so a field added to one call
                    // must also be added to the other.
                    engine.ModifyTransaction(
                        this.Command.UserConfig,
                        this.Command.Id,
                        this.Command.TransactionIdentification,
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
