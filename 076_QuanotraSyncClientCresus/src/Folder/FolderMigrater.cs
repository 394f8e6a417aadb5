/*
 * Moves or refreshes the local folder record for one Cresus file inside the shared mandate info.
 * The constructor derives a software id from the file path and uses it to find the matching folder
 * on the local machine. Migrate refreshes that folder in place when it exists; otherwise it pulls
 * every remote folder with the same id onto the local machine. Both paths call
 * FolderUpdater.UpdateFiles and rebind the folder to the file's directory and base name. The
 * resulting machine list is merged back with shared.With.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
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
    /// Used to migrate old cre and fac file to this new version
    /// </summary>
    internal class FolderMigrater
    {
        private readonly SharedInfo shared;
        private readonly string path;
        private readonly string id;
        private readonly string directoryPath;
        /// <summary>
        /// Reassigned as folders are updated or added, so successive moves in RemoteMigrate build
        /// on the same local machine value.
        /// </summary>
        private MachineInfo machine;
        private readonly IEnumerable<MachineInfo> remoteMachine;
        /// <summary>
        /// Null when the local machine is missing or has no folder with this id; Migrate uses that
        /// to choose the remote path.
        /// </summary>
        private FolderInfo folder;
        private System.Guid machineId;
        private readonly string mandateId;
        private readonly bool force;
        private IFileSystem fileSystem;
        private SyncEngine engine;

        public FolderMigrater(SharedInfo shared, string path, System.Guid machineId, string mandateId, bool force, IFileSystem fileSystem, SyncEngine engine)
        {
            this.shared = shared;
            this.path = path;
            // The id here is the key used to match folders both locally and on remote machines.
            this.id = CresusExtractor.GetSoftwareId(path, false);
            this.directoryPath = Path.GetDirectoryName(path);

            this.machineId = machineId;
            this.machine = shared.GetLocal(machineId);
            this.remoteMachine = shared.GetRemote(machineId);
            // With no local machine, the null-conditional leaves folder null, which sends Migrate
            // down the remote path.
            this.folder = this.machine?.Folders.FirstOrDefault(f => f.Id == this.id);

            this.mandateId = mandateId;
            this.force = force;
            this.fileSystem = fileSystem;
            this.engine = engine;
        }

        public async Task<SharedInfo> Migrate()
        {
            // Each branch returns the remote machines together with the local machine, and that
            // list is handed to shared.With.
            var machines = this.folder == null ? await this.RemoteMigrate() : await this.LocalMigrate();

            return shared.With(machines, null);
        }

        private async Task<IEnumerable<MachineInfo>> LocalMigrate()
        {
            var migratedMachine = new List<MachineInfo>();
            var name = Path.GetFileNameWithoutExtension(this.path);

            var updateFiles = await FolderUpdater.UpdateFiles(this.folder, this.directoryPath, this.path, this.mandateId, this.force, this.fileSystem, this.engine, System.Threading.CancellationToken.None);
            // Rebinds the folder to the new directory and the file name without its extension,
            // e.g. C:\data\BASE.cre gives directory C:\data and name BASE.
            this.folder = this.folder.With(updateFiles, this.directoryPath, name);

            this.machine = this.machine.Update(this.folder);

            // Remote machines pass through unchanged and the refreshed local machine is appended
            // last.
            migratedMachine.AddRange(this.remoteMachine);
            migratedMachine.Add(this.machine);
            return migratedMachine;
        }

        private async Task<IEnumerable<MachineInfo>> RemoteMigrate()
        {
            var updatedMachine = new List<MachineInfo>();
            var validMigrateFile = false;

            foreach (var remote in this.remoteMachine)
            {
                var remoteFolder = remote.Folders.FirstOrDefault(f => f.Id == id);

                if (remoteFolder != null)
                {
                    validMigrateFile = true;
                    // An earlier move already listed this machine; only its latest state is kept.
                    var previousLocal = this.machine;
                    // previousLocal must be read before this call because the call replaces
                    // this.machine. With two remotes holding the id, the first move appends local
                    // machine A; the second call turns it into B, and the reference match removes
                    // A so only B remains.
                    var updated = await this.MoveFolderFromRemote(remoteFolder, remote);
                    updatedMachine.RemoveAll(m => ReferenceEquals(m, previousLocal));
                    updatedMachine.AddRange(updated);
                }
                else
                {
                    updatedMachine.Add(remote);
                }
            }

            // No remote machine held a folder with this id, so there is nothing to migrate and a
            // localized error names the file.
            if (!validMigrateFile)
            {
                var fileName = Path.GetFileName(path);
                throw new SyncException(Catalog.GetString("File {0} not attached yet", fileName));
            }

            return updatedMachine;
        }

        private async Task<IEnumerable<MachineInfo>> MoveFolderFromRemote(FolderInfo remoteFolder, MachineInfo remote)
        {
            // The remote copy without the folder is kept in the result only if it still has other
            // folders (see below).
            var remoteRemoved = remote.Remove(remoteFolder);
            var name = Path.GetFileNameWithoutExtension(path);

            var updateFiles = await FolderUpdater.UpdateFiles(remoteFolder, directoryPath, path, mandateId, force, this.fileSystem, this.engine, System.Threading.CancellationToken.None);
            remoteFolder = remoteFolder.With(updateFiles, this.directoryPath, name);

            // The first move onto a host with no local machine creates one from machineId; later
            // moves add to it.
            if (this.machine != null)
            {
                this.machine = this.machine.Add(remoteFolder);
            }
            else
            {
                this.machine = new MachineInfo(machineId, remoteFolder);
            }

            var toReturn = new List<MachineInfo>();

            // A remote machine left with no folders is not returned, so it drops out of the merged
            // list.
            if (remoteRemoved.Folders.Any())
            {
                toReturn.Add(remoteRemoved);
            }

            toReturn.Add(this.machine);
            return toReturn;
        }

        private static ICatalog Catalog
        {
            get
            {
                return CatalogRepository.Default.GetCatalog<FolderMigrater>(SyncConfiguration.Current.Culture);
            }
        }
    }
}
