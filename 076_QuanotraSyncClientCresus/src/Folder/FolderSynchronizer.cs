/*
 * Runs one sync pass over every machine in the shared configuration. Folders on the local machine
 * are checked on disk, synced through source processors, and their returned items uploaded.
 * Folders on other machines go through target processors unless the mandate is Local. Afterwards,
 * entries sharing a local folder's id are synced as targets, update processors run on the local
 * folders, and the final shared info is saved. Each processor call receives the shared info
 * returned by the previous one.
 */
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus.Processors;
using Quanotra.Sync.Client.Cresus.Processors.Model;
using Quanotra.Sync.Client.Exception;
using Quanotra.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FileInfo = System.IO.FileInfo;

namespace Quanotra.Sync.Client.Cresus.Folder
{
    internal class FolderSynchronizer
    {
        /// <summary>
        /// Local folders that passed CheckValidPath; update processors run on them at the end.
        /// </summary>
        private readonly List<FolderInfo> localFolders;
        /// <summary>
        /// Shared-info folders whose id matches a local folder, collected after each local sync and
        /// synced as targets in PostProcessLocalFolders.
        /// </summary>
        private readonly List<FolderInfo> targetFolders;
        private ConfigurationInfo config;
        /// <summary>
        /// Replaced by every processor response so later calls see earlier results; written back
        /// into the configuration at the end.
        /// </summary>
        private SharedInfo shared;
        /// <summary>
        /// Caller's dictionary; items from every source response are added to it.
        /// </summary>
        private Dictionary<string, string> filesToUpload;

        private readonly CancellationToken ct;
        private readonly SyncEngine engine;

        public FolderSynchronizer(SyncEngine engine, Dictionary<string, string> filesToUpload, CancellationToken ct)
        {
            this.engine = engine;
            this.ct = ct;

            this.config = this.engine.SettingsSync.ConfigurationInfo;
            this.shared = this.config.Shared;
            this.localFolders = new List<FolderInfo>();
            this.targetFolders = new List<FolderInfo>();
            this.filesToUpload = filesToUpload;
        }

        public async Task ProcessAllMachines(Guid machineId)
        {
            // foreach enumerates the Machines collection held when the loop starts, so replacing
            // this.shared inside the loop does not change which machines are visited.
            foreach (MachineInfo machine in this.shared.Machines)
            {
                await this.ProcessMachine(machineId, machine);
            }

            await this.PostProcessLocalFolders();

            this.config = this.config.With(this.shared);
            this.engine.SettingsSync.UpdateConfigurationInfo(this.config);
        }

        private async Task ProcessMachine(Guid machineId, MachineInfo machine)
        {
            if (machine.MachineId == machineId)
            {
                await this.ProcessLocalMachine(machineId, machine);
            }
            else if (this.engine.Type != MandateType.Local)
            {
                await this.ProcessRemoteMachine(machineId, machine);
            }
        }

        private async Task ProcessLocalMachine(Guid machineId, MachineInfo machine)
        {
            Trace.WriteLine($"Process local machine {machine.HostName}");

            string mandateId = this.engine.SettingsSync.ConfigurationInfo.Id;
            MandateType mandateType = this.engine.SettingsSync.ConfigurationInfo.Type;
            foreach (FolderInfo folder in machine.Folders)
            {
                Trace.Execute(() => folder.DebugDump("  "));
                var source = this.engine.ProcessorFactory.CreateSyncSource(folder.ProcessorType);

                // Validation throws before the folder is recorded or synced, so one bad local
                // folder stops the whole pass.
                CheckValidPath(folder);

                this.localFolders.Add(folder);
                string pathId = Storage.InternalFolder.GetOrCreatePathId(folder.Path);
                // The source receives the folder with its internal path id attached.
                FolderInfo folder2 = folder.With(folder.Files, pathId: pathId);
                IProcessorResponse result = await source.SyncFolder(this.shared, folder2, mandateId, mandateType, this.ct);

                // Update variable to keep datas updated
                this.shared = result.Shared;
                this.filesToUpload.AddRange(result.Items);
                // Runs after shared is replaced, so the lookup sees the source's results; a folder
                // id can add several entries, one per machine that lists it.
                this.GetTargetFolder(folder.Id);
            }
            // The upload happens once per local machine, after all its folders, and includes any
            // entries the caller placed in the dictionary beforehand.
            if (this.filesToUpload.Count > 0)
            {
                Trace.WriteLine($"---- FolderSynchronizer : filesToUpload has {this.filesToUpload.Count} elements");
                await this.engine.BucketAgent.UploadMultipleFiles(this.filesToUpload, Common.PrivateKeys.Prefix, this.ct);
            }
        }

        private async Task ProcessRemoteMachine(Guid machineId, MachineInfo machine)
        {
            Trace.WriteLine($"Process remote machine {machine.HostName}");

            string mandateId = this.engine.SettingsSync.ConfigurationInfo.Id;
            MandateType mandateType = this.engine.SettingsSync.ConfigurationInfo.Type;

            foreach (FolderInfo folder in machine.Folders)
            {
                ISyncProcessor target = this.engine.ProcessorFactory.CreateSyncTarget(folder.ProcessorType);

                Trace.Execute(() => folder.DebugDump("  "));
                var response = await target.SyncFolder(this.shared, folder, mandateId, mandateType, this.ct);
                this.shared = response.Shared;
            }
        }

        private async Task PostProcessLocalFolders()
        {
            string mandateId = this.engine.SettingsSync.ConfigurationInfo.Id;
            MandateType mandateType = this.engine.SettingsSync.ConfigurationInfo.Type;
            // Targets are synced first, so the update processors below receive the shared info
            // with every target result applied.
            foreach (FolderInfo folderInfo in this.targetFolders)
            {
                ISyncProcessor target = this.engine.ProcessorFactory.CreateSyncTarget(folderInfo.ProcessorType);

                var response = await target.SyncFolder(this.shared, folderInfo, mandateId, mandateType, this.ct);

                this.shared = response.Shared;
            }

            foreach (FolderInfo folderInfo in this.localFolders)
            {
                IUpdateProcessor update = this.engine.ProcessorFactory.CreateSyncUpdateProcessor(folderInfo.ProcessorType);

                update.UpdateFile(this.shared, folderInfo, mandateId, this.engine.FileSystem);
            }
        }

        private void CheckValidPath(FolderInfo folder)
        {
            this.CheckDirectory(folder.Path);
            this.CheckFile(folder);
        }

        private void CheckDirectory(string directoryPath)
        {
            // A missing directory yields ErrorCode.NoFile, while an access failure below yields a
            // SyncException without a code.
            if (!Directory.Exists(directoryPath))
            {
                throw new SyncException(Catalog.GetString("Path {0} not found", directoryPath), ErrorCode.NoFile);
            }

            DirectoryInfo directory = new DirectoryInfo(directoryPath);
            try
            {
                // Reading Attributes touches the file system, turning a permission problem into an
                // UnauthorizedAccessException here rather than later.
                var dump = directory.Attributes;
            }
            catch (UnauthorizedAccessException)
            {
                throw new SyncException(Catalog.GetString("Unauthorized access to {0}", directoryPath));
            }
        }

        private void CheckFile(FolderInfo folder)
        {
            string filePath = Path.Combine(folder.Path, folder.FullName);
            FileInfo file = new FileInfo(filePath);

            try
            {
                var dump = file.Attributes;
            }
            catch (UnauthorizedAccessException)
            {
                throw new SyncException(Catalog.GetString("Unauthorized access to {0}", filePath));
            }

            // The access check runs first, so an unreadable path reports unauthorized access
            // rather than not found.
            if (!file.Exists)
            {
                throw new SyncException(Catalog.GetString("File {0} not found", filePath), ErrorCode.NoFile);
            }
            // The file's embedded id must equal the folder id. A file with an unsupported
            // extension gives null and so fails this check.
            if (Extractor.CresusExtractor.GetSoftwareId(filePath) != folder.Id)
            {
                throw new SyncException(Catalog.GetString("File at path {0} is not the same", filePath));
            }
        }

        /// <summary>
        /// Despite the name, nothing is returned; matches are appended to targetFolders.
        /// </summary>
        private void GetTargetFolder(string folderId)
        {
            foreach (MachineInfo machineInfo in this.shared.Machines)
            {
                foreach (var folderInfo in machineInfo.Folders)
                {
                    if (folderInfo.Id == folderId)
                    {
                        this.targetFolders.Add(folderInfo);
                    }
                }
            }
        }

        private static NGettext.ICatalog Catalog => Alririo.Localization.CatalogRepository.Default.GetCatalog<FolderSynchronizer>(Common.SyncConfiguration.Current.Culture);
    }
}
