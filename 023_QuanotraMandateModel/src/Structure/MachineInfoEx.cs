/*
 * Add, Update and Remove forward to MachineManager with the arguments swapped, so a call reads
 * machine.Add(folder).
 */
namespace Quanotra.Mandate.Model.Structure
{
    public static class MachineInfoEx
    {
        public static MachineInfo Add(this MachineInfo machine, FolderInfo folder)
        {
            return MachineManager.AddFolderToMachine(folder, machine);
        }

        /// <summary>
        /// Leaves the machine unchanged when no folder has the same Id and ProcessorType.
        /// </summary>
        public static MachineInfo Update(this MachineInfo machine, FolderInfo folder)
        {
            return MachineManager.UpdateFolderIntoMachine(folder, machine);
        }

        public static MachineInfo Remove(this MachineInfo machine, FolderInfo folder)
        {
            return MachineManager.RemoveFolderFromMachine(folder, machine);
        }

    }
}
