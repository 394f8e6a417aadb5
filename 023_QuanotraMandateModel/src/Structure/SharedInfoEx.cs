/*
 * Extension methods that give SharedInfo a fluent surface while SharedManager holds the logic;
 * each one forwards, reordering arguments where needed. Add and Update return a new or unchanged
 * SharedInfo rather than modifying the receiver. GetLocal finds the machine with a given id, and
 * GetRemote lists all the others.
 */
using System;
using System.Collections.Generic;

namespace Quanotra.Mandate.Model.Structure
{
    public static class SharedInfoEx
    {
        public static SharedInfo Add(this SharedInfo shared, MachineInfo machine)
        {
            return SharedManager.AddMachineToShared(machine, shared);
        }

        public static SharedInfo Update(this SharedInfo shared, MachineInfo machine)
        {
            return SharedManager.UpdateMachineIntoShared(machine, shared);
        }

        public static MachineInfo GetLocal(this SharedInfo shared, Guid machineId)
        {
            
            // Null when no machine has this id.
            return SharedManager.GetLocalMachine(shared,machineId);
        }

        public static List<MachineInfo> GetRemote(this SharedInfo shared, Guid machineId)
        {
            return SharedManager.GetRemoteMachine(shared,machineId);
        }

    }
}
