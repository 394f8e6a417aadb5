/*
 * Restores reconciliation transactions chunk by chunk: each chunk is restored in the statement
 * engine, then its statements are updated through a processing context that carries a piece number
 * counter.
 */
using System.Linq;
using Quanotra.Banking.Api.Implementation.Commands.Helpers;
using Quanotra.Banking.Api.Implementation.Commands.Helpers.Reconciliation;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Statement;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class RestoreReconciliationTransactionsCommandRunner : CommandRunner<RestoreReconciliationTransactionsCommand>
    {
        public override void Run()
        {
            var counter = new PieceNumberCounter(this.Command.UserConfig, this.Settings);
            var context = this.NewProcessingContext()
                              .WithPieceCounter(counter);

            this.WriteToStore(context);

            // Save runs only after every chunk has been processed; an exception from any chunk
            // skips it.
            counter.Save();
        }

        private void WriteToStore(ProcessingContext context)
        {
            var engine = EngineProvider.Get<IStatementEngine>();

            this.Command.TransactionsIds.ChunkifyAndDispatchProgression(this.Completion, ids =>
            {
                engine.RestoreTransactions(this.Command.UserConfig, ids.ToArray());
                // Uses the same chunk of ids immediately after they are restored.
                ReconciliationHelper.Instance.UpdateStatements(context, ids);
            }, this.Token);
        }
    }
}
