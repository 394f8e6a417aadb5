/*
 * Read-only view of a mandate: name, description, configuration id and local file paths.
 */
using System.Collections.Generic;
using Quanotra.Synchro.Model;

namespace Quanotra.Amandine.Mandate.Editor
{
    public interface IAmandineMandateInfo
    {
        string Name { get; }
        string Description { get; }
        string ConfigId { get; }
        IReadOnlyList<string> LocalFilePaths { get; }
    }
}
