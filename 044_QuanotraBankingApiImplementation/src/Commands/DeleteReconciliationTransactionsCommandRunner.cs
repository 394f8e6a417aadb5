/*
 * Deletes the command's reconciliation transactions through the statement engine, handing the
 * identifiers over in chunks via ChunkifyAndDispatchProgression together with Completion and
 * Token. A piece-number counter is attached to the context and saved once every chunk has been
 * processed.
 */
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using System.Linq;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class DeleteReconciliationTransactionsCommandRunner : CommandRunner<DeleteReconciliationTransactionsCommand>
    {
        public override void Run()
        {
            var newBalanceCounter = new Helpers.Reconciliation.PieceNumberCounter(this.Command.UserConfig, this.Settings);
            var context = this.NewProcessingContext().WithPieceCounter(newBalanceCounter);
            this.WriteToStore(context);
            // Save is reached only when WriteToStore returns normally; an exception during
            // deletion skips it.
            newBalanceCounter.Save();
        }

        private void WriteToStore(ProcessingContext context)
        {
            var engine = this.EngineProvider.Get<Quanotra.Banking.Engine.Statement.IStatementEngine>();

            this.Command.TransactionsIds.ChunkifyAndDispatchProgression(
                this.Completion,
                ids =>
                {
                    // Each chunk is turned into an array, so the engine receives one batch of ids
                    // per call.
                    engine.DeleteTransactions(this.Command.UserConfig, ids.ToArray());
                },
                this.Token,
                0);
        }
    }
}
