/*
 * Declares attaching a file at a path to the shared info, returning the updated SharedInfo, with
 * flags and cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Mandate.Model.Structure;

namespace Quanotra.Sync.Client.Cresus.Processors.Model
{
    /// <summary>
    /// Interface for CRESUS folders.
    /// </summary>
    public interface ISetupProcessor
    {
        Task<SharedInfo> AttachFile(SharedInfo shared, string filePath, bool fromCre, bool force, CancellationToken ct);
    }
}
