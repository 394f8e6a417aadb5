using System;
using System.Collections.Generic;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Common;
using System.Linq;
using NGettext;
using Alririo.Localization;
using System.Threading.Tasks;
using Quanotra.Sync.Client.Environment.Host;

namespace Quanotra.Sync.Client.Cresus.Settings
{
    /// <summary>
    /// Re-keys the current computer's machine entry from the id that GetMachineId returns to
    /// hostInfo.MachineId, so entries stored under that id keep syncing after a settings change.
    /// </summary>
    public static class SettingsPatch
    {
        public static async Task<SharedInfo> UpdateMachineId(SharedInfo sharedInfo, IHostInfo hostInfo)
        {
            var machineId = (await hostInfo.GetMachineId());
            var globalMachineId = machineId;
            var localMachineId = hostInfo.MachineId;

            // Get all information from others machine that are not the current one to keep the same after setting change.
            IEnumerable<MachineInfo> othersMachine = sharedInfo.Machines.Where( m => m.MachineId != globalMachineId);
            
            // Get the machine corresponding to the current machine and update the MachineId to keep the sync working
            IEnumerable<MachineInfo> iterOtherMachine = sharedInfo.Machines.Where(m => m.MachineId == globalMachineId).Select(m => m.UpdateMachineId(localMachineId));
            // Re-keyed machines go last. Callers needing an order must sort.
            IEnumerable<MachineInfo> finalMachines = othersMachine.Concat(iterOtherMachine);
            return sharedInfo.With(finalMachines);
        }
    }
}
