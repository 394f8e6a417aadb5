/*
 * Syncs a Salx folder as a download target: when the shared state has an entry for this machine,
 * it hands off to TargetProcessor.ExecuteDownload and wraps the updated state in a TargetResponse.
 */
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;

using System.Threading;
using System.Threading.Tasks;

using Quanotra.Sync.Client.Cresus.Processors.Model;

using static Quanotra.Utility.Trace;

namespace Quanotra.Sync.Client.Cresus.Processors.Salaire
{
    public class CresusSalxSyncTargetProcessor : ISyncProcessor
    {
        private readonly SyncEngine engine;

        public CresusSalxSyncTargetProcessor(SyncEngine engine)
        {
            this.engine = engine;
        }

        public async Task<IProcessorResponse> SyncFolder(SharedInfo shared, FolderInfo info, string mandateId, MandateType mandateType, CancellationToken ct, bool force = false)
        {
            MachineInfo machine = shared.GetLocal(engine.Host.MachineId);
            // Without a local machine entry there are no Cre or Mch folders to download into, so
            // the shared state is returned unchanged.
            if (machine == null)
            {
                return new TargetResponse(shared);
            }

            var store = await TargetProcessor.ExecuteDownload(shared, machine, info, engine, mandateId, mandateType, force, ct).ConfigureAwait(false);
            return new TargetResponse(store);
        }
    }
}
