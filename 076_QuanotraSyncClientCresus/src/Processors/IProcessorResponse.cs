using Quanotra.Mandate.Model.Structure;
using System.Collections.Generic;

namespace Quanotra.Sync.Client.Cresus.Processors
{
    /// <summary>
    /// Result of syncing one folder: the updated shared state to carry forward and the files to
    /// upload.
    /// </summary>
    public interface IProcessorResponse
    {
        /// <summary>
        /// Gets the shared information.
        /// </summary>
        /// <value>The shared.</value>
        SharedInfo Shared { get; }

        /// <summary>
        /// Gets the files that must be uploaded (name, path).
        /// </summary>
        /// <value>The metadatas files.</value>
        Dictionary<string, string> Items { get; }
    }
}
