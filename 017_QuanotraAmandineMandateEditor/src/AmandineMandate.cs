/*
 * Holds a mandate's descriptive fields and builds its list of local data files lazily. There are
 * two kinds of mandate: a PE-directory one, built from a config id and a directory, and a shared
 * one, built from `SharedInfo` and a normalised GUID. The first read of `LocalFilePaths` blocks on
 * `SetLocalFiles` and caches the result for later reads. PE mandates list the directory's files by
 * extension. Shared mandates walk the folders of the first machine that holds the GUID, adding
 * each file once per file id along with its ".crp" companion where the type calls for one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Quanotra.Synchro.ExchangeFile;
using Quanotra.Synchro.Exception;
using Quanotra.Synchro.Mandatheque;
using Quanotra.Synchro.Mandatheque.Store.Storage;
using Quanotra.Synchro.Model;
using Quanotra.Synchro.Processors.Common;
using Quanotra.Synchro.Utility.IO.Model;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;
using Quanotra.Synchro.Utility.IO.Platform.Win32;
using Obretec.Synchro.Model;

namespace Quanotra.Amandine.Mandate.Editor
{
    public class AmandineMandate:IAmandineMandateInfo
    {

        /// <summary>
        /// PE-directory mandate: `Shared`, `Name`, `Description` and `CresusGuid` stay null, and
        /// `SetLocalFiles` uses only `PeDirectory`.
        /// </summary>
        public AmandineMandate(string configId,string peDirectory)
        {
            ConfigId = configId ;
            PeDirectory = peDirectory;
            Shared = null;
            Name = null;
            Description = null;
            CresusGuid = null;

        }

        /// <summary>
        /// Shared mandate: `cresusGuid` comes in the lowercase 32-digit form produced by
        /// `FindMandate`.
        /// </summary>
        public AmandineMandate(SharedInfo shared, string name , string description, string configId, string cresusGuid)
        {
            Shared = shared;
            Name = name;
            Description = description;
            ConfigId = configId;
            CresusGuid = cresusGuid;
            PeDirectory = null;
        }

        public string Name { get; }
        public string Description { get; }

        public SharedInfo Shared { get; }

        public string ConfigId { get; }

        private string CresusGuid { get; }

        public string PeDirectory { get; }
        /// <summary>
        /// Null until the first read of `LocalFilePaths`, then holds the computed list.
        /// </summary>
        private IReadOnlyList<string> localFilePaths;
        /// <summary>
        /// `List.Contains` is case-sensitive, so a file ending in ".CRE" is not matched.
        /// </summary>
        private readonly List<string> exchangeExtension = new List<string>() { ".cre", ".fac", 
            ".salx", ".nmc", ".crb", ".crp", ".crx", ".ecs", ".ecf", ".ecb", ".ecx" };

        public IReadOnlyList<string> LocalFilePaths
        {
            get
            {
                if (localFilePaths != null)
                {
                    return localFilePaths;
                }

                // `Wait` blocks the caller and wraps any failure in `AggregateException`; the
                // cache stays null after a failure, so the next read tries again.
                SetLocalFiles().Wait();
                return localFilePaths;
            }
        }

        private async Task SetLocalFiles()
        {
            var logDirectory=Path.GetTempPath();
            var logFile = Path.Combine(logDirectory, "SyncLog - " + DateTime.Now.Day + "." + DateTime.Now.Month + " - " + DateTime.Now.Minute + "." + DateTime.Now.Second + ".txt");
            var traceText = new List<string>();
           
            var fileSystem = new FileSystem();
            var exchangeFileApi = new ExchangeFile_API(fileSystem);
            if (ConfigId == PrivateKeys.GestionPEId)
            {
                // Only the top level of the directory is listed, and no id check or ".crp" pairing
                // is done.
                var files = Directory.GetFiles(PeDirectory);
                this.localFilePaths = files.Where(f => exchangeExtension.Contains(Path.GetExtension(f))).ToList();
               
                return;
            }

            List<FolderInfo> foldersInfo = new List<FolderInfo>();
            traceText.Add("SetlocalFiles for mandate " + ConfigId);
            // Only the first machine that has a folder with this GUID, compared without case,
            // contributes, but all of that machine's folders are then processed; with no match the
            // result is empty.
            foreach (var machine in Shared.Machines)
            {
                if (machine.Folders.Where(f=>f.Id.ToLowerInvariant()==this.CresusGuid.ToLowerInvariant()).Any())
                {
                    traceText.Add($"local machine {machine.HostName} FOUND - nr folders = {machine.Folders.Count}");
                    foldersInfo.AddRange(machine.Folders);
                    break;
                }

            }
            
            traceText.Add($"local Folders {foldersInfo.Count}");
            var localFilePaths = new List<string>();
            // Lowercased ids already taken; a file is added only when its id is new, so data
            // reached through two folders or exchange entries appears once.
            var fileIds = new List<string>();
            foreach (var folder in foldersInfo)
            {
                
                // Salary and credit folders add their main file and then every entry from its
                // exchange file.
                if (folder.ProcessorType == ProcessorType.SalaireXml || folder.ProcessorType == ProcessorType.CreditXml)
                {
                    traceText.Add($"Process Folder {folder.ProcessorType} - {folder.Path}");

                    var cresusFilePath = Path.Combine(folder.Path, folder.FullName);
                    // A failure to read the main file's id only skips adding that file; reading
                    // its exchange entries still goes ahead.
                    try
                    {
                        var id = await CresusFileReader.GetId(cresusFilePath, fileSystem);
                        if (!fileIds.Contains(id.ToLowerInvariant()))
                        {
                            localFilePaths.Add(cresusFilePath);
                            fileIds.Add(id.ToLowerInvariant());
                        }

                    }
                    catch (Exception e)
                    {
                    }

                    // Not guarded, so an exchange read failure propagates to the `LocalFilePaths`
                    // getter.
                    var exchange = exchangeFileApi.ReadExchange(cresusFilePath, true);
                    var e1 = exchange;
                    if (exchange.Count() != 1)
                    {
                        e1 = e1.Where(ei => ei.Code != 1000000000 && ei.Path.ToLowerInvariant() != "test.cre");
                    }

                    // Double quotes are stripped from each entry path before it is combined with
                    // the folder path.
                    var files = e1.Select(e => e.Path.Replace("\"",""));
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                    {
                        files = files.Select(e => e.Replace("\\", "/"));
                    }

                    foreach (var file in files)
                    {
                        var ecxPath = Path.Combine(folder.Path, file);
                        if (file.Contains(".crsync"))
                        {
                            // For ".crsync" entries the id is the last directory name of the
                            // entry, not one read from the file: "x.crsync\ab12\data.cre" gives
                            // "ab12" and adds that path plus "data.crp".
                            var fileDir = Path.GetDirectoryName(file);
                            fileDir = fileDir.Replace("/", "\\");
                            var id = fileDir.Split('\\').LastOrDefault();
                            if (!fileIds.Contains(id.ToLowerInvariant()))
                            {
                                localFilePaths.Add(ecxPath);

                                if (Path.GetExtension(file)==".cre"|| Path.GetExtension(file)==".nmc")
                                {
                                    localFilePaths.Add(Path.ChangeExtension(ecxPath,".crp"));
                                }
                                
                                fileIds.Add(id.ToLowerInvariant());
                            }
                            continue;
                        }
                        // When the combined path is just test.cre and it is the only entry, the
                        // literal name is used as its key, so it is added at most once.
                        if (ecxPath.ToLowerInvariant() == "test.cre" && files.Count()==1 && !fileIds.Contains("test.cre"))
                        {
                            
                            localFilePaths.Add(ecxPath);
                            if (Path.GetExtension(ecxPath)==".cre"|| Path.GetExtension(ecxPath)==".nmc")
                            {
                                localFilePaths.Add(Path.ChangeExtension(ecxPath,".crp"));
                            }
                            fileIds.Add("test.cre");
                            continue;
                        }

                        try
                        {
                            // Other entries are keyed by the id read from the file; entries whose
                            // id cannot be read are skipped.
                            var id = await CresusFileReader.GetId(ecxPath, fileSystem);
                            if (!fileIds.Contains(id.ToLowerInvariant()))
                            {
                                localFilePaths.Add(ecxPath);
                                if (Path.GetExtension(ecxPath)==".cre"|| Path.GetExtension(ecxPath)==".nmc")
                                {
                                    localFilePaths.Add(Path.ChangeExtension(ecxPath,".crp"));
                                }
                                fileIds.Add(id.ToLowerInvariant());
                            }
                        }
                        catch (Exception e)
                        {
                        }
                    }

                    
                }
                // Ledger and .crb folders add only their own file, a ledger with its ".crp".
                if (folder.ProcessorType == ProcessorType.BvrXml || folder.ProcessorType == ProcessorType.Compta) {
                    // Deduplicated by id like the other files; a failure to read the id is
                    // recorded in the trace instead of adding the file.
                    var cresusFilePath = Path.Combine(folder.Path, folder.FullName);
                    traceText.Add($"Process Folder {folder.ProcessorType} - {folder.Path}");
                    try
                    {
                        var id = await CresusFileReader.GetId(cresusFilePath, fileSystem);
                        if (!fileIds.Contains(id.ToLowerInvariant()))
                        {
                            localFilePaths.Add(cresusFilePath);
                            if (folder.ProcessorType == ProcessorType.Compta) {
                                localFilePaths.Add(Path.ChangeExtension(cresusFilePath, ".crp"));
                            }
                            fileIds.Add(id.ToLowerInvariant());
                        }
                     

                    }
                    catch (Exception e)
                    {
                       traceText.Add("Get id  for " + cresusFilePath + " FAIL");
                    }

                }


            }

            // `Distinct` removes repeated paths, compared case-sensitively, such as a ".crp" added
            // for two entries of the same name.
            this.localFilePaths = localFilePaths.Distinct().ToList();
        }

    }
}
