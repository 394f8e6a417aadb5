/*
 * Exposes the machine id from GlobalSettings through IHostInfo. The constructor blocks on
 * GetMachineId so that MachineId can be read at once. MachineId throws a SyncException while the
 * stored id is still Guid.Empty, which happens when the id could be neither loaded nor saved.
 */
using Quanotra.Sync.Client.Exception;
using System;
using System.Threading.Tasks;

namespace Quanotra.Sync.Client.Environment.Host
{
    public interface IHostInfo
    {
        public Task<Guid> GetMachineId();

        public Guid MachineId { get; }
    }

    public class HostInfo : IHostInfo
    {
        public HostInfo()
        {
            this.globalSettings = new GlobalSettings();
            _ = this.GetMachineId().Result;
        }

        public Guid MachineId
        {
            get
            {
                if (this.globalSettings.MachineGuid == Guid.Empty)
                {
                    throw new SyncException("MachineId is empty; did you call GetMachineId() before?");
                }

                return this.globalSettings.MachineGuid;
            }
        }

        public async Task<Guid> GetMachineId()
        {
            // Load runs on the thread pool only while no id is known. Its return value is dropped
            // because Load also sets MachineGuid, which is read below.
            if (this.globalSettings.MachineGuid == Guid.Empty)
            {
                await Task.Run(() =>
                {
                    return this.globalSettings.Load();
                });
            }

            return this.globalSettings.MachineGuid;
        }

        private readonly GlobalSettings globalSettings;
    }
}
