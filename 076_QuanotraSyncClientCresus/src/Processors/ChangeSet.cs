/*
 * Holds the entries to add and to remove for one file together with a FileStatus; the values are
 * set once in the constructor and only read back afterwards.
 */
using System.Collections.Generic;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Utility;

namespace Quanotra.Sync.Client.Cresus.Processors
{
    public class ChangeSet
    {
        /// <summary>
        /// Status defaults to Locked when the caller leaves it out.
        /// </summary>
        public ChangeSet(IEnumerable<EccInfo> addEntries, IEnumerable<EccInfo> removeEntries, FileStatus status = FileStatus.Locked)
        {
            this.AddEntries = addEntries;
            this.RemoveEntries = removeEntries;
            this.Status = status;
        }

        public IEnumerable<EccInfo> AddEntries { get; }
        public IEnumerable<EccInfo> RemoveEntries { get; }
        public FileStatus Status { get; }
    }
}
