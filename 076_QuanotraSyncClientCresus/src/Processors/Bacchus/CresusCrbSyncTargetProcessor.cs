/*
 * Downloads shared crb files to this host by delegating to TargetProcessor.ExecuteDownload. When
 * the host has no local machine entry, shared is returned unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus.Folder;
using Quanotra.Sync.Client.Cresus.Processors.Model;

namespace Quanotra.Sync.Client.Cresus.Processors.Bacchus
{
    public class CresusCrbSyncTargetProcessor : ISyncProcessor
    {
        private readonly SyncEngine engine;

        public CresusCrbSyncTargetProcessor(SyncEngine engine)
        {
            this.engine = engine;
        }

        /// <inheritdoc />
        public async Task<IProcessorResponse> SyncFolder(SharedInfo shared, FolderInfo info, string mandateId, MandateType mandateType, CancellationToken ct, bool force = false)
        {
            var machineInfo = shared.GetLocal(this.engine.Host.MachineId);
            if (machineInfo == null)
            {
                return new TargetResponse(shared);
            }

            // ConfigureAwait(false) lets the continuation run without the captured context, and
            // the updated shared is wrapped for the caller.
            return new TargetResponse(await TargetProcessor.ExecuteDownload(shared, machineInfo, info, engine, mandateId, mandateType, force, ct).ConfigureAwait(false));
        }
    }
}
