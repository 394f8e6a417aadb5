/*
 * Declares syncing one folder against shared info. FolderSynchronizer calls it for source and
 * target sides and passes each returned Shared to the next call.
 */
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;

namespace Quanotra.Sync.Client.Cresus.Processors.Model
{
    /// <summary>
    /// Interface for CRESUS folders.
    /// </summary>
    public interface ISyncProcessor
    {
        Task<IProcessorResponse> SyncFolder(SharedInfo shared, FolderInfo folder, string mandateId, MandateType mandateType, CancellationToken ct,bool force = false);
    }
}
