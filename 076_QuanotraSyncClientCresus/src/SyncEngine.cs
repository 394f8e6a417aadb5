/*
 * Drives one mandate's synchronisation against a remote bucket whose "settings" item holds the
 * shared settings as JSON. Each public operation (Migrate, Detach, Attach, SyncFolders) first
 * pulls the remote settings into the local SettingsSynchronizer and runs its Execute step. It then
 * adds the current user's email to the shared settings, pushes the result back and saves locally.
 * Pushes use optimistic concurrency: the upload carries the SequenceId of the download it was
 * merged with, and the whole download-merge-upload loop repeats on SequenceMismatch. Configure
 * must run first, since it creates the bucket agent and the processor factory.
 */
using Quanotra.Account.Communication;
using Quanotra.Account.Model;
using Quanotra.Bucket.Agent;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelClient.Results;
using Quanotra.Bucket.ModelCommon.Results;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Mandate.Store;
using Quanotra.Sync.Client.Cresus.Processors;
using Quanotra.Sync.Client.Cresus.Settings;
using Quanotra.Sync.Client.Environment;
using Quanotra.Sync.Client.Environment.Host;
using Quanotra.Utility;
using Quanotra.Utility.IO.Model.FileSystem;
using Quanotra.Utility.Ioc;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Sync.Client.Cresus
{
    public class SyncEngine
    {
        /// <summary>
        /// Holds the current ConfigurationInfo; the connection properties below read it afresh on
        /// each access.
        /// </summary>
        internal readonly SettingsSynchronizer settingsSync;
        internal ProcessorFactory processorFactory;
        private readonly IResolver resolver;
        /// <summary>
        /// Null until Configure runs, so every bucket call before that would fail.
        /// </summary>
        private BucketAgent bucketAgent;
        private readonly string userEmail;
        private readonly MandateType type;
        private readonly string mandateName;

        public SyncEngine(SettingsSynchronizer settingsSync, IResolver resolver, string userEmail, MandateType type, string mandateName)
        {
            this.settingsSync = settingsSync;
            this.resolver = resolver;
            this.userEmail = userEmail;
            this.type = type;
            this.mandateName = mandateName;
        }

        public MandateType Type
        {
            get
            {
                return this.type;
            }
        }

        /// <summary>
        /// Read from the current configuration on each call, so it follows any later settings
        /// update.
        /// </summary>
        public string BucketId
        {
            get
            {
                return settingsSync.ConfigurationInfo.Connection.BucketId;
            }
        }

        public string CryptoKey
        {
            get
            {
                return settingsSync.ConfigurationInfo.Connection.CryptoKey;
            }
        }

        public string ServiceUri
        {
            get
            {
                return settingsSync.ConfigurationInfo.Connection.ServiceUri;
            }
        }

        public BucketAgent BucketAgent
        {
            get
            {
                return this.bucketAgent;
            }
        }

        public SettingsSynchronizer SettingsSync
        {
            get
            {
                return this.settingsSync;
            }
        }

         public ProcessorFactory ProcessorFactory
        {
            get
            {
                return this.processorFactory;
            }
        }

       /// <summary>
       /// Resolved on every access rather than cached, so the resolver's registration decides
       /// whether callers share an instance.
       /// </summary>
       public IBucketService BucketService
        {
            get
            {
                return resolver.Resolve<IBucketService>();
            }
        }

       public IBucketStoreService BucketStoreService
        {
            get
            {
                return resolver.Resolve<IBucketStoreService>();
            }
        }

        public IAccountService AccountService
        {
            get
            {
                return resolver.Resolve<IAccountService>();
            }
        }

        public IHostInfo Host
        {
            get
            {
                return resolver.Resolve<IHostInfo>();
            }
        }

        public IFileSystem FileSystem
        {
            get
            {
                return resolver.Resolve<IFileSystem>();
            }
        }

        public IAccountManager AccountManager
        {
            get
            {
                return resolver.Resolve<IAccountManager>();
            }
        }

        public void Configure()
        {
            bucketAgent = new BucketAgent(resolver);
            this.processorFactory = new ProcessorFactory(this);
        }

        /// <summary>
        /// sameId picks ExecuteMigrate, which gets only newPath, or ExecuteReplace, which gets both
        /// paths; both then push settings with the local state as merge input.
        /// </summary>
        public async Task<ConfigurationInfo> Migrate(string oldPath, string newPath, bool force, bool sameId, CancellationToken ct)
        {
            await GetRemoteSettings(ct);
            if (sameId)
            {
                await this.ExecuteMigrate(newPath, force, ct);
            }
            else
            {
                await this.ExecuteReplace(oldPath, newPath, force, ct);
            }

            UpdateSharedUsers();

            await UpdateRemoteSettings(ct);

            await settingsSync.Save();
            return settingsSync.ConfigurationInfo;
        }

        public async Task<ConfigurationInfo> Detach(string path, bool force, CancellationToken ct)
        {
            await GetRemoteSettings(ct);
            this.ExecuteDetach(path, force, ct);
            UpdateSharedUsers();
            await UpdateRemoteSettings(ct);
            await settingsSync.Save();

            return settingsSync.ConfigurationInfo;
        }

        /// <summary>
        /// Unlike Migrate and Detach, saves locally before pushing. It pushes through
        /// MergeSettings, which starts from the remote bytes rather than the local shared state.
        /// </summary>
        public async Task<ConfigurationInfo> Attach(string path, bool fromCre, bool force, CancellationToken ct)
        {
            await GetRemoteSettings(ct);
            await this.ExecuteAttach(path, fromCre, force, ct);
            UpdateSharedUsers();
            await settingsSync.Save();
            await MergeSettings(ct);
            return settingsSync.ConfigurationInfo;
        }

        /// <summary>
        /// Merges before and after ExecuteSync. The finally records the sync time and saves even if
        /// the second merge throws, but a failure in the first merge or in ExecuteSync leaves
        /// nothing saved.
        /// </summary>
        public async Task<ConfigurationInfo> SyncFolders(CancellationToken ct)
        {
            await MergeSettings(ct);
            await this.ExecuteSync(ct);
            UpdateSharedUsers();
            try
            {
                await MergeSettings(ct);
            }
            finally
            {
                UpdateLastSynchronisation();
                await settingsSync.Save();
            }
            return settingsSync.ConfigurationInfo;
        }

        /// <summary>
        /// Returns null when the bucket has no "settings" item, and GetRemoteSettings then keeps
        /// the local shared state.
        /// </summary>
        public async Task<SharedInfo> DownloadSettings(CancellationToken ct)
        {
            DownloadResultData settingsResult = await bucketAgent.DownloadData("settings", ct);

            if (settingsResult.ResultCode != ResultCode.FileNotFound)
            {
                // Normalize() applies Unicode form C, so equivalent character sequences compare
                // equal after decoding.
                var utf8JsonString = Encoding.UTF8.GetString(settingsResult.ItemData, 0, settingsResult.ItemData.Length).Normalize();
                // The JSON text is patched by Mandate.Store.SettingsPatch before deserialising,
                // and machine ids are then adjusted for this host by Settings.SettingsPatch.
                var corrected = Mandate.Store.SettingsPatch.Apply(utf8JsonString);
                var settings = new Newtonsoft.Json.JsonSerializerSettings();
                // DateRange values need this custom converter to deserialise.
                settings.Converters = new Newtonsoft.Json.JsonConverter[] { new Quanotra.Mandate.Model.Date.JsonConvertDateRange() };
                var shared = Newtonsoft.Json.JsonConvert.DeserializeObject<SharedInfo>(corrected, settings);
                var sharedUpdated = await Settings.SettingsPatch.UpdateMachineId(shared, resolver.Resolve<IHostInfo>());
                return sharedUpdated;
            }
            return null;
        }

        public async Task MergeSettings(CancellationToken ct)
        {
            UploadResult result;
            do
            {
                // Each retry downloads again, so the merge starts from the latest remote content
                // and SequenceId.
                DownloadResultData download = await this.bucketAgent.DownloadData("settings", ct);

                byte[] settings;
                if (download.ResultCode != ResultCode.FileNotFound)
                {
                    // Here the remote bytes are the input, passed with this host's machine id and
                    // the mandate name.
                    settings = this.settingsSync.UpdateSharedInfo(download.ItemData, Host.MachineId, mandateName);
                }
                else
                {
                    // With no remote item, the local shared settings are serialised and fed
                    // through the same merge.
                    var noShare = Newtonsoft.Json.JsonConvert.SerializeObject(this.settingsSync.ConfigurationInfo.Shared);
                    var settingsBytes = Encoding.UTF8.GetBytes(noShare);
                    settings = this.settingsSync.UpdateSharedInfo(settingsBytes, Host.MachineId, mandateName);
                }

                // If merging produced exactly the downloaded bytes, the remote is already current
                // and no upload is made; this also ends the loop.
                if (download.ItemData.SequenceEqual(settings))
                {
                    Trace.WriteLine("Unchanged settings after merge, avoid call to UploadData");
                    break;
                }
                // The upload is tied to the SequenceId of this loop's download. A SequenceMismatch
                // means another writer got in first, so the loop starts over.
                result = await this.bucketAgent.UploadData("settings", settings, download.SequenceId, ct);
            } while (result.ResultCode == ResultCode.SequenceMismatch);
        }

        public override string ToString()
        {
            // Shows which concrete service types the resolver hands out.
            var shared = this.resolver.Resolve<IBucketService>();
            var shareStore = this.resolver.Resolve<IBucketStoreService>();
            return $"\tbucketService -> {shared.GetType()}\n" +
                $"\tbucketStoreService -> {shareStore.GetType()}";
        }

        private void UpdateSharedUsers()
        {
            var newShared = this.settingsSync.ConfigurationInfo.Shared.AddUserEmail(userEmail);
            var newConfig = this.settingsSync.ConfigurationInfo.With(shared: newShared);

            this.settingsSync.UpdateConfigurationInfo(newConfig);
        }

        private void UpdateLastSynchronisation()
        {
            // Local time, not UTC.
            var lsyn = DateTime.Now;
            var oldConfig = this.settingsSync.ConfigurationInfo;
            var newConfig = oldConfig.With(lastSync: lsyn);
            this.settingsSync.UpdateConfigurationInfo(newConfig);
        }

        private async Task GetRemoteSettings(CancellationToken ct)
        {
            // Replaces the local shared settings wholesale with the remote copy when one exists.
            var shared = await DownloadSettings(ct);
            if (shared != null)
            {
                var newConfig = this.settingsSync.ConfigurationInfo.With(shared: shared);
                this.settingsSync.UpdateConfigurationInfo(newConfig);
            }
        }

        private async Task UpdateRemoteSettings(CancellationToken ct)
        {
            UploadResult result;
            do
            {
                // Started before the local serialisation and awaited later, so the download
                // overlaps the local work.
                var downloadResult = bucketAgent.DownloadData("settings", ct);

                var settingsBytes = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(this.settingsSync.ConfigurationInfo.Shared));
                // Unlike MergeSettings, the local shared state is the input here, and the
                // downloaded bytes serve only for the comparison and the SequenceId.
                byte[] settings = this.settingsSync.UpdateSharedInfo(settingsBytes, Host.MachineId, mandateName);

                var download = await downloadResult;
                if (download.ItemData.SequenceEqual(settings))
                {
                    Trace.WriteLine("Unchanged settings after update, avoid call to UploadData");
                    break;
                }

                result = await this.bucketAgent.UploadData("settings", settings, download.SequenceId, ct);
            } while (result.ResultCode == ResultCode.SequenceMismatch);
        }
    }
}
