/*
 * Feeds statuses read from ".ecc" files back into the synchronised settings. SyncroniseAll looks
 * in each local Cre or Mch folder for a top-level "<FileName>.ecc" file. ReadEcxArgumentsFromEcc
 * parses its tag lines into a code-to-status map, and UpdateFiles rebuilds the settings with that
 * map applied through UpdateStatus. The config field is a working copy taken from the engine at
 * construction. Each UpdateFiles call replaces it, and SyncroniseAll writes it back to the engine
 * once at the end, even when no ".ecc" file was read.
 */
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Date;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.ExchangeFiles;
using Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile;
using Quanotra.Utility.IO.Model.FileSystem;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using EcxInfo = Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile.EcxInfo;
using FileInfo = Quanotra.Mandate.Model.Structure.FileInfo;

namespace Quanotra.Sync.Client.Cresus
{
    public class StatusSynchronizer
    {
        /// <summary>
        /// Not readonly because UpdateFiles swaps it for a new immutable copy on each call.
        /// </summary>
        private ConfigurationInfo config;
        private readonly SyncEngine engine;

        public StatusSynchronizer(SyncEngine engine)
        {
            this.engine = engine;
            config = engine.SettingsSync.ConfigurationInfo;
        }

        /// <summary>
        /// Reads the ".ecc" file of each local Cre or Mch folder and writes any archive status it
        /// reports back into the shared settings, then stores the config once at the end.
        /// </summary>
        public void SyncroniseAll(Guid machineId)
        {
            // An unknown machine id skips the scan, but the config is still written back below.
            var machine = config.Shared.GetLocal(machineId);
            if (machine != null)
            {
                foreach (var folder in machine.Folders)
                {
                    if (folder.ProcessorType == ProcessorType.Cre || folder.ProcessorType == ProcessorType.Mch)
                    {
                        if (Directory.Exists(folder.Path))
                        {
                            var search = folder.FileName + ".ecc";
                            var enumer = engine.FileSystem.GetFiles(folder.Path, search, SearchOption.TopDirectoryOnly);
                            if (enumer.Any())
                            {
                                // Only the first match is read if the search returns several
                                // files.
                                var eccPath = enumer.First();
                                if (!string.IsNullOrEmpty(eccPath))
                                {
                                    // A locked ".ecc" file is skipped this pass, leaving statuses
                                    // as they were.
                                    if (!ExchangeFileCheck.IsFileLocked(eccPath))
                                    {
                                        var ecxs = StatusSynchronizer.ReadEcxArgumentsFromEcc(Utility.TextFile.ReadAllLines(eccPath));
                                        // Called once per ".ecc" file, so statuses from several
                                        // Cre or Mch folders accumulate in config.
                                        UpdateFiles(ecxs, machineId);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            engine.SettingsSync.UpdateConfigurationInfo(config);
        }

        /// <summary>
        /// Rebuilds the shared settings immutably: only files of linked, non-Cre, non-Mch folders get new
        /// statuses, and every other folder and machine is copied through unchanged.
        /// </summary>
        private void UpdateFiles(Dictionary<long, FileStatus> ecxs, Guid machineId)
        {
            var machines = new List<MachineInfo>();
            foreach (var mace in config.Shared.Machines)
            {
                var folders = new List<FolderInfo>();
                foreach (var folder in mace.Folders)
                {
                    // Cre and Mch folders are kept as the same instance; only folders of other
                    // types get rebuilt file lists.
                    FolderInfo newFolder = folder;
                    if (folder.ProcessorType != ProcessorType.Cre && folder.ProcessorType != ProcessorType.Mch)
                    {
                        var files = new List<FileInfo>();
                        foreach (var file in folder.Files)
                        {
                            var newFile = UpdateStatus(machineId, file, ecxs);
                            files.Add(newFile);
                        }

                        newFolder = folder.With(files: files);
                    }

                    folders.Add(newFolder);
                }

                var newMachine = mace.With(folders);
                machines.Add(newMachine);
            }

            var shared = config.Shared.With(machines: machines);
            config = config.With(shared: shared);
        }

        private FileInfo UpdateStatus(Guid machineId, FileInfo oldFile, Dictionary<long, FileStatus> ecxs)
        {
            FileInfo result = oldFile;
            // Only files whose Code appears in the map can change, and only toward ToFileArchive;
            // a Consolidated entry in the map is never applied.
            if (ecxs.Keys.Contains(oldFile.Code))
            {
                var newStatus = ecxs[oldFile.Code];
                if(newStatus != oldFile.FileState && newStatus == FileStatus.ToFileArchive)
                {
                    // Only the machine that last changed the file applies the archive status;
                    // files last changed elsewhere keep theirs.
                    if (oldFile.LastChanger == machineId)
                    {
                        var newFile = oldFile;
                        // Clears both EccInfo lists, sets the new status, records this machine as
                        // local changer, then bumps the version and local step.
                        result = newFile.With(new List<EccInfo>(), new List<EccInfo>(),
                            null, null, null, newStatus, null, null, null, null)
                        .WithLocalChanger(machineId).IncrementVersion().IncrementLocalStep();
                    }
                    // else do nothing
                }
                // else already updated do nothing
            }
            // else file not in the list do nothing
            return result;
        }

        /// <summary>
        /// Maps the code of each #ECF, #ECS or #ECB line to its status, stopping at the first line
        /// starting with "#END". A repeated code keeps the last line's status, and an empty array
        /// gives an empty map.
        /// </summary>
        public static Dictionary<long, FileStatus> ReadEcxArgumentsFromEcc(string[] lines)
        {
            var result = new Dictionary<long, FileStatus>();
            for (var i = 0; i < lines.Count(); ++i)
            {
                var str = lines[i];
                if (str.StartsWith("#ECF") ||
                    str.StartsWith("#ECS") ||
                    str.StartsWith("#ECB"))
                {
                    var info = ParseInfo(str);
                    result[info.Code] = info.Status;
                }

                if (str.StartsWith("#END"))
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Example: "#ECB;x;'Firm.crb';1234;1" splits into five fields, giving path Firm.crb, code
        /// 1234 and Consolidated, because the flag is nonzero. Without the fifth field the status
        /// stays ToFileArchive, and with six or more fields the flag is ignored.
        /// </summary>
        private static EcxInfo ParseInfo(string str)
        {
            var split = str.Split(';');
            // A line with fewer than four fields throws IndexOutOfRangeException here.
            string path = split[2].Trim();
            string ts = split[3];
            // Parsed as a 32-bit unsigned value, so non-digits or a value above 4294967295 throws
            // and aborts the whole read.
            ulong timestamp = UInt32.Parse(ts, CultureInfo.InvariantCulture);
            var status = FileStatus.ToFileArchive;
            if (split.Length == 5)
            {
                string sState = split[4];
                int flagState = Int32.Parse(sState, CultureInfo.InvariantCulture);
                if (flagState != 0)
                {
                    status = FileStatus.Consolidated;
                }
            }

            // Substring drops the path's first and last character, such as a pair of quotes, and a
            // path shorter than two characters throws. The timestamp becomes the Code that keys
            // the map.
            return new EcxInfo(path.Substring(1, path.Length - 2), (long)timestamp, default(DateRange), default(DateTime), -1, 0, status, false);
        }
    }
}
