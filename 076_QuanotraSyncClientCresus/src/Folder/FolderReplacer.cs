/*
 * Swaps a local folder record that points at an old Cresus file for one that points at a new file.
 * The constructor finds the folder whose Path combined with FullName equals oldPath, and it
 * derives the new id and directory from newPath. Replace runs LocalReplace only when such a folder
 * exists. LocalReplace refreshes the files, checks that the new file covers the same date range,
 * and replaces the old record with a rebuilt one on the local machine.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Quanotra.Mandate.Model.Date;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus.Extractor;
using Quanotra.Sync.Client.Exception;
using Quanotra.Sync.Common;
using Quanotra.Utility.IO.Model.FileSystem;
using NGettext;
using Alririo.Localization;
using System.IO;

namespace Quanotra.Sync.Client.Cresus.Folder
{
    /// <summary>
    /// Used to replace a cre old file BASE.cre by a keep BASE-1.cre on a local folder
    /// </summary>
    internal class FolderReplacer
    {
        private readonly SharedInfo shared;
        private readonly string oldPath;
        private readonly string newPath;
        private readonly string id;
        private readonly string directoryPath;
        private MachineInfo machine;
        private readonly IEnumerable<MachineInfo> remoteMachine;
        private FolderInfo folder;
        private readonly string mandateId;
        private readonly bool force;
        private IFileSystem fileSystem;
        private SyncEngine engine;

        public FolderReplacer(SharedInfo shared, string oldPath, string newPath, System.Guid machineId, string mandateId, bool force, IFileSystem fileSystem, SyncEngine engine)
        {
            this.shared = shared;
            this.oldPath = oldPath;
            this.newPath = newPath;
            // The id comes from newPath and is stamped onto the replacement folder in
            // LocalReplace.
            this.id = CresusExtractor.GetSoftwareId(newPath, false);
            this.directoryPath = Path.GetDirectoryName(newPath);

            this.machine = shared.GetLocal(machineId);
            this.remoteMachine = shared.GetRemote(machineId);
            // string.Equals is ordinal and case-sensitive here, so C:\A\BASE.cre does not match
            // c:\a\base.cre.
            this.folder = this.machine?.Folders.FirstOrDefault(f => System.IO.Path.Combine(f.Path, f.FullName).Equals(this.oldPath));

            this.mandateId = mandateId;
            this.force = force;
            this.fileSystem = fileSystem;
            this.engine = engine;
        }

        public async Task<SharedInfo> Replace()
        {
            // When no folder matches oldPath, null is passed on as the machine list.
            var machines = this.folder == null ? null : await this.LocalReplace();

            return shared.With(machines, null);
        }

        private async Task<IEnumerable<MachineInfo>> LocalReplace()
        {
            var replacedMachine = new List<MachineInfo>();
            // The remote machines come first and the rebuilt local machine is appended at the end.
            replacedMachine.AddRange(this.remoteMachine);

            var name = Path.GetFileNameWithoutExtension(newPath);
            var directoryPath = Path.GetDirectoryName(newPath);

            var updateFilesTask = FolderUpdater.UpdateFiles(this.folder, this.directoryPath, this.newPath, this.mandateId, this.force, this.fileSystem, this.engine, System.Threading.CancellationToken.None);
            var dateRangeTask = FolderUpdater.ReadDateRange(this.newPath);

            // The file update and the date-range read run concurrently. The later awaits only
            // collect results that are already finished.
            await Task.WhenAll(updateFilesTask, dateRangeTask);

            var updateFiles = await updateFilesTask;
            var dateRange = await dateRangeTask;

            // This check runs after UpdateFiles has completed. A new file whose period differs
            // from the stored one raises a localized error that quotes the old range.
            if (!dateRange.Equals(this.folder.DateRange))
            {
                throw new SyncException(Catalog.GetString("{0} : You are replacing two file of different periods ({1})", this.newPath, this.folder.DateRange.ToString()));
            }

            var newFolder = this.folder.With(updateFiles,
              directoryPath,
              name,
              this.id);

            // Remove then Add replaces the old record with the new one, which carries the id read
            // from newPath rather than the old folder's id.
            this.machine = this.machine.Remove(this.folder);
            this.machine = this.machine.Add(newFolder);

            replacedMachine.Add(this.machine);

            return replacedMachine;
        }

        private static ICatalog Catalog
        {
            get
            {
                return CatalogRepository.Default.GetCatalog<FolderReplacer>(SyncConfiguration.Current.Culture);
            }
        }
    }
}
