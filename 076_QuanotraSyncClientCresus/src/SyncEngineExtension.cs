/*
 * Extension methods on SyncEngine for the migrate, replace, detach, attach and sync commands. Each
 * command except sync reads the current ConfigurationInfo and derives a new SharedInfo through a
 * helper. Migrate and replace use a folder object, attach uses an extension-selected processor,
 * and detach uses DetachWithPath. The result is folded back into the configuration and written
 * with SettingsSync.UpdateConfigurationInfo. ExecuteSync changes no configuration here; it runs
 * status synchronisation, currency merging and folder synchronisation in that order, and hands the
 * paths produced by the currency step to the folder step.
 */
using Alririo.Localization;

using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus.Extractor;
using Quanotra.Sync.Client.Cresus.Folder;
using Quanotra.Sync.Client.Cresus.Processors;
using Quanotra.Sync.Common;

using NGettext;

using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Sync.Client.Cresus
{
    public static class SyncEngineExtension
    {


        public static async Task ExecuteMigrate(this SyncEngine engine, string path, bool force, CancellationToken ct)
        {
            SharedInfo shared = engine.SettingsSync.ConfigurationInfo.Shared;
            string configId = engine.SettingsSync.ConfigurationInfo.Id;
            string currentCresusSoftwareId = CresusExtractor.GetSoftwareId(path, false);
            FolderMigrater migrater = new FolderMigrater(shared, path,
                                                         engine.Host.MachineId, configId, force,
                                                         engine.FileSystem, engine);
            var newShared = await migrater.Migrate();

            // The migrated SharedInfo replaces the shared part of the current configuration, and
            // the update stores it so later commands see the new layout.
            var configInfo = engine.SettingsSync.ConfigurationInfo.With(newShared);
            engine.SettingsSync.UpdateConfigurationInfo(configInfo);
        }


        public static async Task ExecuteReplace(this SyncEngine engine, string oldPath, string newPath, bool force, CancellationToken ct)
        {
            SharedInfo shared = engine.SettingsSync.ConfigurationInfo.Shared;
            string configId = engine.SettingsSync.ConfigurationInfo.Id;
            FolderReplacer replacer = new FolderReplacer(shared, oldPath, newPath,
                                                         engine.Host.MachineId, configId, force,
                                                         engine.FileSystem, engine);
            var newShared = await replacer.Replace();

            // As with migration, only the shared part is swapped before the configuration is
            // stored.
            var configInfo = engine.SettingsSync.ConfigurationInfo.With(newShared);
            engine.SettingsSync.UpdateConfigurationInfo(configInfo);
        }

        public static void ExecuteDetach(this SyncEngine engine, string path, bool force, CancellationToken ct)
        {
            var configInfo = engine.SettingsSync.ConfigurationInfo;
            var machineId = engine.Host.MachineId;
            // The detach is computed as a new configuration and stored only once it is complete.
            var newConfigInfo = engine.DetachWithPath(path, configInfo, machineId, force);
            engine.SettingsSync.UpdateConfigurationInfo(newConfigInfo);
        }

        public static async Task ExecuteAttach(this SyncEngine engine, string path, bool fromCre, bool force, CancellationToken ct)
        {
            // The extension is lowercased so ".CRE" and ".cre" select the same setup processor;
            // Path.GetExtension keeps the leading dot.
            string ext = Path.GetExtension(path).ToLowerInvariant();
            var processor = engine.ProcessorFactory.CreateSetupProcessor(ext);
            var config = engine.SettingsSync.ConfigurationInfo;
            // The processor returns the shared info with the file attached, and only that part is
            // merged into the stored configuration.
            var newShared = await processor.AttachFile(config.Shared, path, fromCre, force, ct);
            var newConfig = config.With(newShared);
            engine.SettingsSync.UpdateConfigurationInfo(newConfig);
        }

        public static async Task ExecuteSync(this SyncEngine engine, CancellationToken ct)
        {
            var statusSync = new StatusSynchronizer(engine);
            // Status is synchronised for this machine before any file work, so the currency and
            // folder steps run against updated status.
            statusSync.SyncroniseAll(engine.Host.MachineId);

            // Merges common currency code files and converts exchange files
            var currencySync = new CurrencyFileMerger(engine);
            // The currency step runs first because the folder synchronizer is built with the paths
            // it returns.
            var updatedPaths = await currencySync.Synchronize(ct); // cres path -> exchangeFile path

            // Downloads/Uploads/Automerges files
            var folderSynchronizer = new FolderSynchronizer(engine, updatedPaths, ct);
            await folderSynchronizer.ProcessAllMachines(engine.Host.MachineId);
        }

        /// <summary>
        /// Returns a configuration without the folder entry matching path. Without force, only this
        /// machine's folders are searched; with force, every machine's folders are. A searched
        /// machine left with no folders is dropped from the list.
        /// </summary>
        private static ConfigurationInfo DetachWithPath(this SyncEngine engine, string path, ConfigurationInfo config, System.Guid machineId, bool force)
        {
            var newMachines = new List<MachineInfo>();
            var pathFolder = Path.GetDirectoryName(path);
            var pathFile = Path.GetFileName(path);
            for (int i = 0; i < config.Shared.Machines.Count; i++)
            {
                MachineInfo machine = config.Shared.Machines[i];

                // Example: with force false, another machine's entry is copied unchanged even if
                // it lists the same file.
                if (machine.MachineId != machineId && force == false)
                {
                    newMachines.Add(machine);
                }
                else
                {
                    var newFolders = new List<FolderInfo>();
                    for (int j = 0; j < machine.Folders.Count; j++)
                    {
                        var folder = machine.Folders[j];
                        // Both the stored directory and the stored file name must match the split
                        // parts of path before the entry is left out.
                        if (Utility.FileAndDirectory.AreSameFile(folder.Path, pathFolder, path)
                            && Utility.FileAndDirectory.AreSameFile(folder.FullName, pathFile, path))
                        {
                            // found it ! bye bye.
                        }
                        else
                        {
                            newFolders.Add(folder);
                        }
                    }

                    var newMachine = machine.With(newFolders);
                    // A machine whose last folder was detached is omitted entirely rather than
                    // kept with an empty folder list.
                    if (newMachine.Folders.Count != 0)
                    {
                        newMachines.Add(newMachine);
                    }
                }
            }
            var newShared = engine.SettingsSync.ConfigurationInfo.Shared.With(newMachines);
            var newConfig = engine.SettingsSync.ConfigurationInfo.With(newShared);
            return newConfig;
        }

        /// <summary>
        /// Localization catalog for SyncEngine, loaded once when the type initialises, using the
        /// culture configured at that moment.
        /// </summary>
        private static readonly ICatalog Catalog = CatalogRepository.Default.GetCatalog<SyncEngine>(SyncConfiguration.Current.Culture);        

    }
}
