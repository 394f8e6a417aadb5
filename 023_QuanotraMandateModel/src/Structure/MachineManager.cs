/*
 * Adds, replaces or removes a machine's folders, identifying a folder by Id and ProcessorType
 * together, and returns what MachineInfo.With gives.
 */
namespace Quanotra.Mandate.Model.Structure
{
    using Quanotra.Mandate.Model.Date;

    using System.Collections.Generic;
    using System.Linq;

    internal class MachineManager
    {
        /// <summary>
        /// Appends without looking for a folder with the same Id and ProcessorType, so one can end
        /// up listed twice; With then sorts by DateRange.
        /// </summary>
        public static MachineInfo AddFolderToMachine(FolderInfo folder, MachineInfo machine)
        {
            var nestedFolders = new List<FolderInfo>();
            nestedFolders.AddRange(machine.Folders);
            nestedFolders.Add(folder);
            return machine.With(nestedFolders);
        }

        /// <summary>
        /// Drops folders with the updated one's key and appends it only if one existed; otherwise
        /// the list is unchanged and With returns the same machine.
        /// </summary>
        public static MachineInfo UpdateFolderIntoMachine(FolderInfo updatedFolder, MachineInfo machine)
        {
            var nestedFolders = new List<FolderInfo>();

            var nestedFilesNotUpdated = machine.Folders.Where(f => f.Id != updatedFolder.Id || f.ProcessorType != updatedFolder.ProcessorType);
            nestedFolders.AddRange(nestedFilesNotUpdated);
            if (machine.Folders.Any(f => f.Id == updatedFolder.Id && f.ProcessorType == updatedFolder.ProcessorType))
            {
                nestedFolders.Add(updatedFolder);
            }

            return machine.With(nestedFolders);
        }

        /// <summary>
        /// Removes each folder with the same Id and ProcessorType; the given folder's other values
        /// play no part.
        /// </summary>
        public static MachineInfo RemoveFolderFromMachine(FolderInfo removedFolder, MachineInfo machine)
        {
            var nestedFolders = new List<FolderInfo>();
            foreach (var f in machine.Folders)
            {
                if (f.Id != removedFolder.Id || f.ProcessorType != removedFolder.ProcessorType)
                {
                    nestedFolders.Add(f);
                }
            }

            return machine.With(nestedFolders);
        }

    }
}
