/*
 * Undoes reconciliation for the command's transactions and republishes exchange files. Run does
 * nothing unless the "Reconciliation.Enabled" setting is exactly "true", and fails when no mandate
 * is found. Otherwise the ids are unreconciled chunk by chunk with their statements updated.
 * Exchange files are then regenerated, written beside the user's file and synchronized when any
 * exist, and the piece number counter is saved last.
 */
using System.Linq;
using Quanotra.Amandine.Mandate.Editor;
using Quanotra.Banking.Api.Exceptions;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Statement;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Base;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class UnreconciliateTransactionsCommandRunner : CommandRunner<UnreconciliateTransactionsCommand>
    {
        public override void Run()
        {
            var counter = new PieceNumberCounter(this.Command.UserConfig, this.Settings);
            var context = this.NewProcessingContext()
                              .WithPieceCounter(counter);

            // The counter and context already exist, but returning here skips Save.
            if (this.Settings.Get("Reconciliation.Enabled", false) != "true")
            {
                return;
            }

            var mandate = MandateHelper.Instance.LoadMandate(context, this.Command.UserConfig.Issuer, true);
            if (mandate is null)
            {
                throw new SynchroException("No mandate has been found", SynchroException.Errors.NoMandate);
            }

            this.WriteToStore(context);
            this.PersistExchangeFiles(context, mandate);

            counter.Save();
        }

        private void WriteToStore(ProcessingContext context)
        {
            var engine = EngineProvider.Get<IStatementEngine>();

            this.Command.TransactionsIds.ChunkifyAndDispatchProgression(this.Completion, ids =>
            {
                engine.UnreconciliateTransactions(this.Command.UserConfig, ids.ToArray());
                // Statement updates use the same chunk of ids right after they are unreconciled.
                ReconciliationHelper.Instance.UpdateStatements(context, ids);
            }, this.Token);
        }

        /// <summary>
        /// Repeats the exchange-file step of reconciliation without a store update of its own,
        /// since WriteToStore has already run. The crb path swaps the user file's extension for
        /// ".crb", and synchronization happens only when at least one file was produced.
        /// </summary>
        private void PersistExchangeFiles(ProcessingContext context, IAmandineMandateInfo mandate)
        {
            var engine = EngineProvider.Get<IStatementEngine>();
            var fileSystem = Base.InterfaceProvider.Provide<IFileSystem>();
            var fileWriter = Base.InterfaceProvider.Provide<IFileWriter>();

            var crbFileDirectory = fileSystem.GetDirectoryName(this.Command.UserConfig.FilePath);
            var crbFileName = fileSystem.GetFileNameWithoutExtension(this.Command.UserConfig.FilePath) + ".crb";
            var crbFilePath = fileSystem.CombinePath(crbFileDirectory, crbFileName);

            var exchangesFiles = engine.GetCrbManager().GetExchangeFiles(crbFilePath, this.Settings.Get("Reconciliation.StartingDate", false), false, false).ToList();
            foreach (var file in exchangesFiles)
            {
                fileWriter.Write(this.Command.UserConfig, fileSystem.CombinePath(crbFileDirectory, file.FileName), file.Content);
            }

            if (exchangesFiles.Any())
            {
                SynchroHelper.Instance.Synchronize(context, this.Command.SynchroUrl, mandate, false);
            }
        }
    }
}
