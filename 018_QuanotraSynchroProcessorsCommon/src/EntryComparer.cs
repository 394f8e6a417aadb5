/*
 * Compares a previous and a current copy of a file and reports the outcome as a ChangeSet of added
 * entries, removed entries and a status. Only file existence and byte length are examined.
 */
using Quanotra.Synchro.Model;
using Obretec.Synchro.Model;

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Quanotra.Synchro.Processors.Common
{
    public class ChangeSet
    {
        /// <summary>
        /// Status defaults to Clone when not given.
        /// </summary>
        public ChangeSet
        (
            IEnumerable<EccInfo> addEntries,
            IEnumerable<EccInfo> removeEntries,
            FileStatus status = FileStatus.Clone
        )
        {
            this.AddEntries = addEntries;
            this.RemoveEntries = removeEntries;
            this.Status = status;
        }

        public IEnumerable<EccInfo> AddEntries { get; }
        public IEnumerable<EccInfo> RemoveEntries { get; }
        public FileStatus Status { get; }
    }

    public class EntryComparer
    {
        public EntryComparer()
        {
        }

        public Task<ChangeSet> Compare(string pastFile, string futureFile)
        {
            var addEntries = new List<EccInfo>();
            var removeEntries = new List<EccInfo>();
            var status = FileStatus.Clone;

            // If either file is missing, the result is Clone with both lists empty.
            if (!File.Exists(pastFile) || !File.Exists(futureFile)) return Task.FromResult(new ChangeSet(addEntries, removeEntries, status));

            var pastFileInfo = new System.IO.FileInfo(pastFile);
            var futureFileInfo = new System.IO.FileInfo(futureFile);

            var fileStatus = FileStatus.Invoice;
            // Equal lengths give Invoice with no entries; differing lengths, e.g. 1000 and 1200
            // bytes, give Comptabilise with one added entry stamped with the local current time.
            if (pastFileInfo.Length != futureFileInfo.Length)
            {
                addEntries = new List<EccInfo>()
                {
                    new EccInfo(DateTime.Now, 1, 1, 0)
                };
                fileStatus = FileStatus.Comptabilise;
            }

            // The work is synchronous; Task.FromResult only fits it to the asynchronous signature.
            return Task.FromResult(new ChangeSet(addEntries, removeEntries, fileStatus));
        }
    }
}
