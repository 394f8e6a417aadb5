/*
 * Removes the command's transactions from the statement store, passing the ids in chunks to
 * RemoveTransactions while progress goes through Completion and the cancellation token is handed
 * along.
 */
using System.Linq;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Engine.Statement;

namespace Quanotra.Banking.Api.Implementation.Commands
{
    internal class RemoveReconciliationTransactionsCommandRunner : CommandRunner<RemoveReconciliationTransactionsCommand>
    {
        public override void Run()
        {
            var engine = EngineProvider.Get<IStatementEngine>();

            this.Command.TransactionsIds.ChunkifyAndDispatchProgression(this.Completion, ids =>
            {
                engine.RemoveTransactions(this.Command.UserConfig, ids.ToArray());
            }, this.Token);
        }
    }
}
