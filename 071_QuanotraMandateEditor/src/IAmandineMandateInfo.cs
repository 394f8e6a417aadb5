/*
 * Read-only mandate view returned by FindMandate: name, description, configuration id and local
 * file paths.
 */
using Quanotra.Mandate.Model.Structure;
using System.Collections.Generic;

namespace Quanotra.Mandate.Editor
{
    public interface IAmandineMandateInfo
    {
        string Name { get; }

        string Description { get; }

        string ConfigId { get; }

        IReadOnlyList<string> LocalFilePaths { get; }
    }
}
