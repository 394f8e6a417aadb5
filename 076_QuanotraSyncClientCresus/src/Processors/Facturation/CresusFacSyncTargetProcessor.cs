/*
 * Brings a billing folder on this machine up to date by delegating the download to
 * TargetProcessor.ExecuteDownload. If the shared info has no entry for this machine, nothing is
 * downloaded and the shared state is returned unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus.Processors.Model;

namespace Quanotra.Sync.Client.Cresus.Processors.Facturation
{
    public class CresusFacSyncTargetProcessor : ISyncProcessor
    {
        private readonly SyncEngine engine;

        public CresusFacSyncTargetProcessor(SyncEngine engine)
        {
            this.engine = engine;
        }

        public async Task<IProcessorResponse> SyncFolder(
            SharedInfo shared,
            FolderInfo info,
            string mandateId,
            MandateType mandateType,
            CancellationToken ct,
            bool force = false)
        {
            var local = SharedInfoEx.GetLocal(shared, engine.Host.MachineId);
            // With no local machine entry there is no target to write to, so the input is passed
            // back as it is.
            if (local is null)
            {
                return new TargetResponse(shared);
            }

            // The force flag is passed through, and the download's updated shared info becomes the
            // response.
            var sharedUpdated = await TargetProcessor.ExecuteDownload(shared, local, info, engine, mandateId, mandateType, force, ct).ConfigureAwait(false);
            return new TargetResponse(sharedUpdated);
        }
    }
}
