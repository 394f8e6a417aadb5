/*
 * Merges the local and the shared description of one machine's folders and files into a single
 * MachineInfo, led either by the local side or by the shared side as the local flag picks.
 * MergeMachine handles which sides are present, and MergeFolder picks MergeLocalFolder or
 * MergeRemoteFolder, which pair folders by Id. Matched file lists go to MergeLocalFiles or
 * MergeRemoteFiles, which pair files by ItemName and settle each pair in MergeLocal or MergeRemote
 * by comparing versions, then last changer, then file state. An unmatched folder on the leading
 * side survives only if no machine in localRemoteMachines lists its Id, and an unmatched file on
 * the leading side is kept with its local step reset. Items present only on the other side are
 * dropped, and all members are static with no state kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alririo.Localization;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Common;
using Quanotra.Utility;
using NGettext;

namespace Quanotra.Sync.Client.Cresus.Settings
{
    public class SettingsMerger
    {
        /// <summary>
        /// Looked up on every access, so messages follow the culture in SyncConfiguration.Current
        /// at the moment the error is built.
        /// </summary>
        private static ICatalog Catalog =>
            CatalogRepository.Default.GetCatalog<SettingsMerger>(SyncConfiguration.Current.Culture);

        /// <summary>
        /// Returns a list with at most one machine. It holds the merged machine when both sides
        /// exist, the local machine only when none of its folder Ids appears on
        /// localRemoteMachines, or the shared machine as is when only that exists; it is empty when
        /// both are null. mandateName and machineNames only serve the error that MergeLocalMaj
        /// throws.
        /// </summary>
        public static IEnumerable<MachineInfo> MergeMachine
        (
            Guid machineId,
            MachineInfo localMachine,
            MachineInfo sharedMachine,
            string mandateName,
            bool local,
            IEnumerable<MachineInfo> localRemoteMachines,
            IDictionary<Guid?, string> machineNames
        )
        {
            var machines = new List<MachineInfo>();

            if (localMachine != null && sharedMachine != null)
            {
                // Comparing the folders info, they both have folders
                // Comparing the files info, take the highest version if it has changed.
                IReadOnlyList<FolderInfo> localFolder = localMachine.Folders;
                IReadOnlyList<FolderInfo> sharedFolder = sharedMachine.Folders;

                var folders = MergeFolder
                (
                    machineId,
                    localFolder,
                    sharedFolder,
                    mandateName,
                    local,
                    localRemoteMachines,
                    machineNames
                );

                // The merged folders are placed on the leading side's machine, so the remaining
                // machine data comes from localMachine in local mode and from sharedMachine in
                // remote mode.
                if (local)
                {
                    MachineInfo localInfo = localMachine.With(folders);
                    machines.Add(localInfo);
                }
                else
                {
                    MachineInfo remoteInfo = sharedMachine.With(folders);
                    machines.Add(remoteInfo);
                }
            }
            // case 2: localMachine != null && sharedMachine == null
            // local    shared
            //   A        -
            else if (localMachine != null)
            {
                // A machine absent from the shared data is kept only if none of its folders is
                // known to another machine; otherwise it is left out of the result.
                if (isLocalNew(localMachine, localRemoteMachines))
                {
                    machines.Add(localMachine);
                }
            }
            // case 3: localMachine == null && sharedMachine != null
            // local    shared
            //   -        B
            else if (sharedMachine != null)
            {
                machines.Add(sharedMachine);
            }

            return machines;
        }

        /// <summary>
        /// Returns false as soon as any folder Id of localMachine matches a folder of any machine
        /// in localRemoteMachines. A machine with no folders, or an empty localRemoteMachines,
        /// yields true.
        /// </summary>
        private static bool isLocalNew
        (
            MachineInfo localMachine,
            IEnumerable<MachineInfo> localRemoteMachines
        )
        {
            IReadOnlyList<FolderInfo> localListFolder = localMachine.Folders;
            IEnumerable<FolderInfo> remoteListFolder = localRemoteMachines.SelectMany(m => m.Folders);

            foreach (FolderInfo localFolder in localListFolder)
            {
                foreach (FolderInfo remoteFolder in remoteListFolder)
                {
                    if (remoteFolder.Id == localFolder.Id) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only the local branch needs mandateName and machineNames, since only MergeLocalMaj can
        /// throw the sync-update error.
        /// </summary>
        private static IEnumerable<FolderInfo> MergeFolder
        (
            Guid machineId,
            IEnumerable<FolderInfo> localFolder,
            IEnumerable<FolderInfo> sharedFolder,
            string mandateName,
            bool local,
            IEnumerable<MachineInfo> localRemoteMachines,
            IDictionary<Guid?, string> machineNames)
        {
            return local
                ? MergeLocalFolder(machineId, localFolder, sharedFolder, mandateName, localRemoteMachines, machineNames)
                : MergeRemoteFolder(machineId, localFolder, sharedFolder, localRemoteMachines);

        }

        /// <summary>
        /// Walks the local folders, so shared folders with no local counterpart never reach the
        /// result. A matched pair keeps the local folder's own data but takes the merged file list.
        /// </summary>
        private static IEnumerable<FolderInfo> MergeLocalFolder
        (
            Guid machineId,
            IEnumerable<FolderInfo> localFolders,
            IEnumerable<FolderInfo> sharedFolders,
            string mandateName,
            IEnumerable<MachineInfo> localRemoteMachines,
            IDictionary<Guid?, string> machineNames)
        {
            var folders = new List<FolderInfo>();

            foreach (FolderInfo localFolder in localFolders)
            {
                bool alreadyExtracted = false;
                // The inner loop does not stop at the first match, so a local folder matching
                // several shared folders with the same Id adds one merged folder per match.
                foreach (FolderInfo sharedFolder in sharedFolders)
                {
                    if (localFolder.Id == sharedFolder.Id)
                    {
                        var mergedFiles = MergeLocalFiles(machineId, localFolder.Files, sharedFolder.Files, mandateName, machineNames);

                        alreadyExtracted = true;
                        var folderInfo = localFolder.With(mergedFiles);
                        folders.Add(folderInfo);
                    }
                }

                if (!alreadyExtracted)
                {
                    // The flag starts true and turns false on any Id match among the folders of
                    // localRemoteMachines; only a flag that is still true lets the unmatched
                    // folder through.
                    bool hasBeenFound = true;
                    foreach (MachineInfo remoteMachine in localRemoteMachines)
                    {
                        foreach (FolderInfo remoteFolder in remoteMachine.Folders)
                        {
                            // Check if the folder has been deleted on a shared machine or was a blank folder
                            if (remoteFolder.Id == localFolder.Id)
                            {
                                hasBeenFound = false;
                            }
                        }
                    }

                    // The folder has never been synchro, we can add them.
                    if (hasBeenFound)
                    {
                        folders.Add(localFolder);
                    }
                }

            }

            return folders;
        }

        /// <summary>
        /// Mirror of MergeLocalFolder led by the shared folders. Matched pairs keep the shared
        /// folder's data with files from MergeRemoteFiles, and local folders missing from the
        /// shared side are dropped. When SettingsSynchronizer calls this, localRemoteMachines is
        /// the freshly merged local machine list.
        /// </summary>
        private static IEnumerable<FolderInfo> MergeRemoteFolder
        (
            Guid machineId,
            IEnumerable<FolderInfo> localFolders,
            IEnumerable<FolderInfo> sharedFolders,
            IEnumerable<MachineInfo> localRemoteMachines)
        {
            var folders = new List<FolderInfo>();

            foreach (FolderInfo sharedFolder in sharedFolders)
            {

                bool alreadyExtracted = false;
                foreach (FolderInfo localFolder in localFolders)
                {

                    if (localFolder.Id == sharedFolder.Id)
                    {
                        var mergedFiles = MergeRemoteFiles(machineId, localFolder.Files, sharedFolder.Files);

                        alreadyExtracted = true;
                        var folderInfo = sharedFolder.With(mergedFiles);
                        folders.Add(folderInfo);
                    }
                }

                if (!alreadyExtracted)
                {
                    // An unmatched shared folder is added only if no machine in
                    // localRemoteMachines lists its Id.
                    bool hasBeenFound = true;
                    foreach (MachineInfo remoteMachine in localRemoteMachines)
                    {
                        foreach (FolderInfo remoteFolder in remoteMachine.Folders)
                        {
                            // Check if the folder has been deleted on a shared machine or was a blank folder
                            if (remoteFolder.Id == sharedFolder.Id)
                            {
                                hasBeenFound = false;
                            }
                        }
                    }

                    // The folder has never been synchro, we can add them.
                    if (hasBeenFound)
                    {
                        folders.Add(sharedFolder);
                    }
                }

            }

            return folders;
        }

        /// <summary>
        /// Led by the local files. Each local file is merged with every shared file of equal
        /// ItemName, and shared files with no local counterpart are not carried over.
        /// </summary>
        private static IEnumerable<FileInfo> MergeLocalFiles
        (
            Guid machineId,
            IEnumerable<FileInfo> localFiles,
            IEnumerable<FileInfo> sharedFiles,
            string mandateName,
            IDictionary<Guid?, string> machineNames
        )
        {
            var files = new List<FileInfo>();

            foreach (FileInfo localFile in localFiles)
            {
                bool hasBeenFound = false;
                foreach (FileInfo sharedFile in sharedFiles)
                {

                    // Each matching shared file adds its own merged entry, so repeated names on
                    // the shared side give repeated entries.
                    if (localFile.ItemName.Equals(sharedFile.ItemName))
                    {

                        hasBeenFound = true;
                        FileInfo mergedFile = MergeLocal(machineId, localFile, sharedFile, mandateName, machineNames);
                        files.Add(mergedFile);

                    }
                }

                if (!hasBeenFound)
                {
                    // The file has never been shared so we add it with a reset local step.
                    files.Add(localFile.ResetLocalStep());
                }
            }

            return files;
        }

        /// <summary>
        /// The local version is ahead. The local file wins when both sides name the same last
        /// changer or hold the same FileState. Otherwise a shared version of 0 raises an error, and
        /// any other case trims the local file.
        /// </summary>
        private static FileInfo MergeLocalMaj(Guid machineId, FileInfo localFile, FileInfo sharedFile, string mandateName,
            IDictionary<Guid?, string> machineNames)
        {
            if (localFile.LastChanger == sharedFile.LastChanger)
            {
                Trace.WriteLine(
                    $"LOCAL : local.version > shared.version & local.changer == shared.changer - {localFile}");
                return localFile;
            }

            if (localFile.FileState == sharedFile.FileState)
            {
                Trace.WriteLine(
                    $"LOCAL : local.version > shared.version & local.changer != shared.changer & local.state == shared.state - {localFile}");
                return localFile;
            }

            // A shared file still at version 0 while a different changer is behind stops the merge
            // with a localized exception. The exception names that changer's host name, looked up
            // in machineNames, together with the mandate.
            if (sharedFile.Version == 0)
            {
                Guid? changerMachineId = sharedFile.LastChanger;
                var machineName = "";
                machineNames.TryGetValue(changerMachineId, out machineName);
                throw new System.Exception(Catalog.GetString("A machine ({0}) using the mandate {1} need a sync update",
                    machineName,
                    mandateName));
            }

            Trace.WriteLine(
                $"LOCAL : local.version > shared.version & local.changer != shared.changer & local.state != shared.state");
            // Entries are removed using local Version minus LocalStep; for example, Version 7 with
            // LocalStep 2 passes 5.
            return localFile.RemoveEntriesByVersion(localFile.Version - localFile.LocalStep);
        }

        /// <summary>
        /// The shared version is ahead. With the same last changer, the local file is trimmed and
        /// raised to the shared version. With a different changer but the same state, the shared
        /// file is taken whole.
        /// </summary>
        private static FileInfo MergeLocalMin(Guid machineId, FileInfo localFile, FileInfo sharedFile)
        {
            if (localFile.LastChanger == sharedFile.LastChanger)
            {
                Trace.WriteLine(
                    $"LOCAL : local.version < shared.version & local.changer == shared.changer - {sharedFile}");
                // Example: local Version 3 with LocalStep 1 and shared Version 5 trims by 2 and
                // returns version 5.
                return localFile.RemoveEntriesByVersion(localFile.Version - localFile.LocalStep)
                    .With(version: sharedFile.Version);
            }

            if (localFile.FileState == sharedFile.FileState)
            {
                Trace.WriteLine(
                    $"LOCAL : local.version < shared.version & local.changer != shared.changer & local.state == shared.state - {sharedFile}");
                return sharedFile;
            }

            Trace.WriteLine(
                $"LOCAL : local.version < shared.version & local.changer != shared.changer & local.state != shared.state");
            // This branch trims by one version more than the others: Version 4 with LocalStep 2
            // passes 4 - 1 = 3 rather than 2, then takes the shared version.
            return localFile
                .RemoveEntriesByVersion(localFile.Version - (localFile.LocalStep - 1))
                .With(version: sharedFile.Version);
        }

        /// <summary>
        /// Equal versions. The same last changer keeps the local file, moved from version 0 to the
        /// next version by IncrementVersion. A different changer with the same state also keeps the
        /// local file; otherwise the local file is trimmed by Version - LocalStep.
        /// </summary>
        private static FileInfo MergeLocalSame(Guid machineId, FileInfo localFile, FileInfo sharedFile)
        {
            if (localFile.LastChanger == sharedFile.LastChanger)
            {
                FileInfo returnFileInfo = localFile;
                if (localFile.Version == 0)
                {
                    returnFileInfo = returnFileInfo.IncrementVersion();
                    Trace.WriteLine($"LOCAL : version = 0 - Increment");
                }

                Trace.WriteLine(
                    $"LOCAL : local.version == shared.version & local.changer == shared.changer - {returnFileInfo}");
                return returnFileInfo;
            }

            if (localFile.FileState == sharedFile.FileState)
            {
                Trace.WriteLine(
                    $"LOCAL : local.version == shared.version & local.changer != shared.changer & local.state == shared.state - {localFile}");
                return localFile;
            }

            Trace.WriteLine(
                $"LOCAL : local.version == shared.version & local.changer != shared.changer & local.state != shared.state");
            return localFile.RemoveEntriesByVersion(localFile.Version - localFile.LocalStep);
        }

        /// <summary>
        /// The branch is chosen only by comparing the two numeric versions; changer and state are
        /// checked inside each branch.
        /// </summary>
        private static FileInfo MergeLocal
        (
            Guid machineId,
            FileInfo localFile,
            FileInfo sharedFile,
            string mandateName,
            IDictionary<Guid?, string> machineNames
        )
        {
            if (localFile.Version > sharedFile.Version)
                return MergeLocalMaj(machineId, localFile, sharedFile, mandateName, machineNames);

            if (localFile.Version < sharedFile.Version)
                return MergeLocalMin(machineId, localFile, sharedFile);

            return MergeLocalSame(machineId, localFile, sharedFile);
        }

        /// <summary>
        /// Led by the shared files. Each shared file is merged with every local file of equal
        /// ItemName, and local files with no shared counterpart are dropped.
        /// </summary>
        private static IEnumerable<FileInfo> MergeRemoteFiles
        (
            Guid machineId,
            IEnumerable<FileInfo> localFiles,
            IEnumerable<FileInfo> sharedFiles)
        {
            var files = new List<FileInfo>();

            foreach (FileInfo sharedFile in sharedFiles)
            {
                bool hasBeenFound = false;
                foreach (FileInfo localFile in localFiles)
                {
                    if (localFile.ItemName.Equals(sharedFile.ItemName))
                    {
                        hasBeenFound = true;
                        var mergedFile = MergeRemote(machineId, localFile, sharedFile);
                        files.Add(mergedFile);

                    }
                }

                if (!hasBeenFound)
                {
                    // The file has never been shared so we add it with a reset local step.
                    files.Add(sharedFile.ResetLocalStep());
                }
            }

            return files;
        }

        /// <summary>
        /// The local version is ahead in remote mode, and the last changer is not compared here.
        /// The same state keeps the local file. Otherwise the shared file is trimmed by local
        /// Version - LocalStep and given the local version; for example, local 6 with step 1 trims
        /// by 5 and yields version 6.
        /// </summary>
        private static FileInfo MergeRemoteMaj(Guid machineId, FileInfo localFile, FileInfo sharedFile)
        {
            if (localFile.FileState == sharedFile.FileState)
            {
                Trace.WriteLine(
                    $"REMOTE : local.version > shared.version & local.state == shared.state - {localFile}");
                return localFile;
            }

            Trace.WriteLine(
                $"REMOTE : local.version > shared.version & local.state != shared.state");
            return sharedFile
                .RemoveEntriesByVersion(localFile.Version - localFile.LocalStep)
                .With(version: localFile.Version);
        }

        /// <summary>
        /// The shared version is ahead. The same state returns the shared file; otherwise the
        /// shared file is trimmed using the local file's Version - LocalStep, and its own version
        /// is left unchanged.
        /// </summary>
        private static FileInfo MergeRemoteMin(Guid machineId, FileInfo localFile, FileInfo sharedFile)
        {
            if (localFile.FileState == sharedFile.FileState)
            {
                Trace.WriteLine(
                    $"REMOTE : local.version < shared.version & local.state == shared.state - {sharedFile}");
                return sharedFile;
            }

            Trace.WriteLine(
                $"REMOTE : local.version < shared.version & local.state != shared.state");
            return sharedFile.RemoveEntriesByVersion(localFile.Version - localFile.LocalStep);
        }

        /// <summary>
        /// With equal versions and the same changer, this matches MergeLocalSame, including the
        /// step up from version 0. A different changer hands back the shared file, trimmed by local
        /// Version - LocalStep when the states differ.
        /// </summary>
        private static FileInfo MergeRemoteSame(Guid machineId, FileInfo localFile, FileInfo sharedFile)
        {
            if (localFile.LastChanger == sharedFile.LastChanger)
            {
                FileInfo returnFileInfo = localFile;
                if (localFile.Version == 0)
                {
                    returnFileInfo = returnFileInfo.IncrementVersion();
                    Trace.WriteLine($"REMOTE : version = 0 - Increment");
                }

                Trace.WriteLine(
                    $"REMOTE : local.version == shared.version & local.changer == shared.changer - {returnFileInfo}");
                return returnFileInfo;
            }

            if (localFile.FileState == sharedFile.FileState)
            {
                Trace.WriteLine(
                    $"REMOTE : local.version == shared.version & local.changer != shared.changer & local.state == shared.state - {sharedFile}");
                return sharedFile;
            }

            Trace.WriteLine(
                $"REMOTE : local.version == shared.version & local.changer != shared.changer & local.state != shared.state");
            return sharedFile.RemoveEntriesByVersion(localFile.Version - localFile.LocalStep);
        }

        /// <summary>
        /// Uses the same three-way version split as MergeLocal but routes to the remote variants,
        /// which return or trim the shared file in most branches.
        /// </summary>
        private static FileInfo MergeRemote(Guid machineId, FileInfo localFile, FileInfo sharedFile)
        {
            if (localFile.Version > sharedFile.Version)
                return MergeRemoteMaj(machineId, localFile, sharedFile);

            if (localFile.Version < sharedFile.Version)
                return MergeRemoteMin(machineId, localFile, sharedFile);

            return MergeRemoteSame(machineId, localFile, sharedFile);
        }
    }
}
