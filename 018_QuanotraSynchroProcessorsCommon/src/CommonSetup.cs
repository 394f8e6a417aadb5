/*
 * Adds a Cresus folder to a machine's entry in SharedInfo, or removes a folder from the machines
 * that list it. Both methods build new MachineInfo values and return a SharedInfo rebuilt from
 * them instead of changing the input in place. Remove also reports which of the removed folder's
 * files still exist on disk.
 */
namespace Quanotra.Synchro.Processors.Common
{
    using Obretec.Synchro.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class CommonSetup
    {
        public static SharedInfo Add(
            SharedInfo sharedInfo,
            string cresusFilePath,
            string folderId,
            DateRange folderRange,
            string pathId,
            ProcessorType type,
            Guid machineId)
        {
            if (sharedInfo == null)
            {
                throw new ArgumentNullException(nameof(sharedInfo));
            }

            // For "C:\Data\Compta.crs" the folder name is "Compta" and its path "C:\Data"; the
            // file list starts empty.
            var folderName = System.IO.Path.GetFileNameWithoutExtension(cresusFilePath);
            var folderPath = System.IO.Path.GetDirectoryName(cresusFilePath);
            var files = new List<FileInfo>();

            var folder = new FolderInfo(type, folderPath, files, folderName, folderId, pathId, folderRange, AttachState.FreeOrFilessAvaibable, false);
            var newMachine = sharedInfo.Machines.Where(m => m.MachineId == machineId).FirstOrDefault();
            // An unknown machineId creates a new machine holding only this folder; a known one
            // gets the folder added to a copy.
            if (newMachine == null)
            {
                newMachine = new MachineInfo(machineId, folder);
            }
            else
            {
                newMachine = newMachine.AddFolder(folder);
            }

            return sharedInfo.UpdateMachine(newMachine);
        }

        /// <summary>
        /// Throws on a null sharedInfo. The returned dictionary maps ItemName to full path, and a
        /// later duplicate ItemName overwrites the earlier one.
        /// </summary>
        public static (SharedInfo SharedInfo, IDictionary<string, string> ExistingFiles) Remove(
            SharedInfo sharedInfo,
            String folderId,
            Guid machineId)
        {
            if (sharedInfo == null)
            {
                throw new ArgumentNullException(nameof(sharedInfo));
            }

            var newMachines = new List<MachineInfo>();
            FolderInfo existingFolder = null;
            var updatedFolders = new List<FolderInfo>();

            var machine = sharedInfo.Machines.Where(m => m.MachineId == machineId).FirstOrDefault();
            if (machine != null)
            {
                updatedFolders = machine
                    .Folders
                    .Where(f => f.Id != folderId)
                    .ToList();

                var newMachine = machine.With(updatedFolders);
                // A machine left with no folders is dropped from the result.
                if (newMachine.Folders.Any())
                {
                    newMachines.Add(newMachine);
                }

                existingFolder = machine.Folders.Where(f => string.Equals(f.Id, folderId, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            }

            var existingFiles = new Dictionary<string, string>();
            // When the folder was on this machine, the other machines are kept unchanged. The
            // removed folder's files are checked on disk under its Path.
            if (existingFolder != null)
            {
                var otherMachines = sharedInfo.Machines.Where(m => m.MachineId != machineId);
                newMachines.AddRange(otherMachines);

                foreach (var f in existingFolder.Files)
                {
                    var path = System.IO.Path.Combine(existingFolder.Path, f.ItemName);
                    if (System.IO.File.Exists(path))
                    {
                        existingFiles[f.ItemName] = path;
                    }
                }
            }
            else
            {
                // When it was not on this machine, the folder is stripped from every other machine
                // that lists it, dropping any left empty. existingFiles then stays empty.
                foreach (var machineIdentified in sharedInfo.Machines.Where(m => m.MachineId != machineId))
                {
                    if (machineIdentified.Folders.FirstOrDefault(f => string.Equals(f.Id, folderId, StringComparison.OrdinalIgnoreCase)) == null)
                    {
                        newMachines.Add(machineIdentified);
                        continue;
                    }

                    var newMachine = machineIdentified.With(machineIdentified.Folders.Where(f => f.Id != folderId));
                    if (newMachine.Folders.Any())
                    {
                        newMachines.Add(newMachine);
                    }
                }
            }

            return (sharedInfo.With(newMachines, null), existingFiles);
        }
    }
}
