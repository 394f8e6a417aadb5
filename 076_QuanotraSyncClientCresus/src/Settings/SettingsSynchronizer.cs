/*
 * Keeps the ConfigurationInfo loaded from a SettingsStore and merges an incoming shared settings
 * document into it. Load must run before UpdateSharedInfo or UpdateConfigurationInfo, since both
 * read this.info.Shared. UpdateSharedInfo patches and parses the bytes, then merges the current
 * machine in local mode and each other machine in remote mode through SettingsMerger. It stores
 * the result in memory and returns it serialized, and Save writes the stored info back to the
 * store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Mandate.Store;
using Quanotra.Utility;
using Newtonsoft.Json;
using Quanotra.Mandate.Model.Date;

namespace Quanotra.Sync.Client.Cresus.Settings
{
    public class SettingsSynchronizer
    {
        private readonly SettingsStore store;
        /// <summary>
        /// Set only by Load and UpdateConfigurationInfo, and null until one of them runs.
        /// </summary>
        private ConfigurationInfo info;
        
        public SettingsSynchronizer(SettingsStore store)
        {
            this.store = store;
        }

        public ConfigurationInfo ConfigurationInfo { get { return this.info; } }
        public SettingsStore SettingStore { get { return this.store; }}

        public async Task Load()
        {
            this.info = await this.store.Load();
        }

        public async Task Save()
        {
            await this.store.Save(info);
        }

        /// <summary>
        /// The debug dump shows the shared info that is about to be replaced.
        /// </summary>
        public void UpdateConfigurationInfo(ConfigurationInfo info)
        {
            Trace.Execute(() => this.info.Shared.DebugDump("Update config info"));
            this.info = info;
        }

        public byte[] UpdateSharedInfo(byte[] sharedBytes, Guid machineId, string mandateName)
        {
            // The patch class is named in full because this namespace has its own SettingsPatch
            // class.
            string utf8SharedBytes = Quanotra.Mandate.Store.SettingsPatch.Apply(Encoding.UTF8.GetString(sharedBytes, 0, sharedBytes.Length));

            var jsonSettings = new JsonSerializerSettings();
            jsonSettings.Converters = new List<JsonConverter>{new JsonConvertDateRange()};

            // Get the SharedInfo from the shared byte array
            var sharedInfo = (Newtonsoft.Json.JsonConvert.DeserializeObject<SharedInfo>(utf8SharedBytes, jsonSettings));

            // Build the dictionary of Machine names
            var machineNames = sharedInfo.Machines.ToDictionary(m => (Guid?) m.MachineId, m => m.HostName);

            // Get the local & the shared info for the MachineInfo class.
            MachineInfo localMachineInfo = this.info.Shared.GetLocal(machineId);
            MachineInfo sharedMachineInfo = sharedInfo.GetLocal(machineId);
            // The other machines as seen in the shared document become the reference list that
            // decides whether local-only folders, or a local-only machine, survive the local
            // merge.
            List<MachineInfo> localRemoteMachines = sharedInfo.GetRemote(machineId);

            // Get all the machines (local/remote) stored in the local info. (Local and remote)
            IEnumerable<MachineInfo> mergedLocalMachines = SettingsMerger.MergeMachine(machineId, localMachineInfo,
                sharedMachineInfo, mandateName, true, localRemoteMachines, machineNames);

            List<MachineInfo> localRemote = sharedInfo.GetRemote(machineId);
            List<MachineInfo> remoteMachines = this.info.Shared.GetRemote(machineId);

            // For each other machine in the shared document, a copy also held locally is merged in
            // remote mode against the freshly merged local machines; otherwise the shared copy is
            // taken unchanged. Other machines present only in the local info are not carried over.
            var mergedRemoteMachines = new List<MachineInfo>();
            foreach (var localMachine in localRemote)
            {
                bool hasBeenFound = false;
                foreach (var remoteMachine in remoteMachines)
                {
                    if (remoteMachine.MachineId == localMachine.MachineId)
                    {
                        hasBeenFound = true;
                        IEnumerable<MachineInfo> mergedMachines = SettingsMerger.MergeMachine(machineId, remoteMachine,
                            localMachine, mandateName, false, mergedLocalMachines, machineNames);
                        mergedRemoteMachines.AddRange(mergedMachines);
                    }
                }

                if (!hasBeenFound)
                {
                    mergedRemoteMachines.Add(localMachine);
                }
            }

            // Sort the set of machines by machine id to keep sorted
            IOrderedEnumerable<MachineInfo> sortedMachines = mergedRemoteMachines
                .Concat(mergedLocalMachines)
                .OrderBy(m => m.MachineId);

            // Union keeps each address once, with local entries first.
            var userEmails = this.info.Shared.UserEmails.Union(sharedInfo.UserEmails);

            sharedInfo = this.info.Shared.With(sortedMachines, userEmails);

            UpdateConfigurationInfo(this.info.With(sharedInfo));

            Trace.Execute(() => this.info.Shared.DebugDump("Updated info"));   
            // The JSON string is Unicode-normalized before UTF-8 encoding, and the bytes returned
            // are the merged Shared info rather than the input bytes.
            return Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(this.info.Shared).Normalize());
        }
    }
}
