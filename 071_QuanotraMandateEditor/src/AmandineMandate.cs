/*
 * Represents a resolved mandate and lazily builds the list of local data files that belong to it.
 * One constructor covers a directory recognised by IsGestionPE, whose list is every file there
 * with an exchange extension. The other covers a catalog configuration, whose list is built from
 * the folders of the first machine in Shared that contains the mandate's GUID. For those folders,
 * each main file and each file named in its exchange file is added at most once per software id
 * read by CresusExtractor, and .crp companions are added for .cre and .nmc files. The list is
 * built on first access to LocalFilePaths and then cached, and a catalog build writes a trace of
 * its steps to a text file in the temp folder.
 */
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus.Extractor;
using Quanotra.Sync.Client.ExchangeFiles.CresusFileIO;
using Quanotra.Sync.Common;
using Quanotra.Utility;
using Quanotra.Utility.IO.Platform.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Quanotra.Mandate.Editor
{
    public class AmandineMandate : IAmandineMandateInfo
    {
        /// <summary>
        /// SetLocalFiles takes the directory-listing branch only when configId equals
        /// PrivateKeys.GestionPEId; Shared and CresusGuid stay null.
        /// </summary>
        public AmandineMandate(string configId, string peDirectory)
        {
            this.ConfigId = configId;
            this.PeDirectory = peDirectory;
            this.Shared = null;
            this.Name = null;
            this.Description = null;
            this.CresusGuid = null;
        }

        /// <summary>
        /// PeDirectory stays null, so configId must differ from PrivateKeys.GestionPEId, and Shared
        /// and cresusGuid must be non-null for SetLocalFiles to run.
        /// </summary>
        public AmandineMandate(SharedInfo shared, string name, string description, string configId, string cresusGuid)
        {
            this.Shared = shared;
            this.Name = name;
            this.Description = description;
            this.ConfigId = configId;
            this.CresusGuid = cresusGuid;

            this.PeDirectory = null;
        }

        public string Name { get; }

        public string Description { get; }

        public SharedInfo Shared { get; }

        public string ConfigId { get; }

        private string CresusGuid { get; }

        public string PeDirectory { get; }

        /// <summary>
        /// Only null triggers a build, so an empty list is cached as well.
        /// </summary>
        public IReadOnlyList<string> LocalFilePaths
        {
            get
            {
                if (this.localFilePaths != null)
                {
                    return this.localFilePaths;
                }

                this.SetLocalFiles();

                return this.localFilePaths;
            }
        }

        /// <summary>
        /// Used only in the directory branch; the match goes through List.Contains on
        /// Path.GetExtension, so it is case-sensitive and .nmc files are not kept.
        /// </summary>
        private readonly List<string> exchangeExtension = new List<string>()
        {
            ".cre",
            ".fac",
            ".salx",
            ".crb",
            ".crp",
            ".ecs",
            ".ecf",
            ".ecb",
        };

        private IReadOnlyList<string> localFilePaths;

        private void SetLocalFiles()
        {
            // The name uses day, month, minute and second, e.g. 5 March at 14:07:09 gives "SyncLog
            // - 5.3 - 7.9.txt", and a later build with the same values overwrites it.
            var pathTemp = Path.Combine(Path.GetTempPath(), string.Format("SyncLog - {0}.{1} - {2}.{3}.txt", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Minute, DateTime.Now.Second));

            var logs = new List<string>();
            FileSystem fs = new FileSystem();

            // This branch returns before the log file is written.
            if (this.ConfigId == PrivateKeys.GestionPEId)
            {
                var allChildrenPath = Directory.GetFiles(this.PeDirectory);
                this.localFilePaths = allChildrenPath.Where(f => this.exchangeExtension.Contains(Path.GetExtension(f))).ToList();
                return;
            }
            else
            {
                var localFolders = new List<FolderInfo>();
                logs.Add("SetlocalFiles for mandate " + this.ConfigId);

                // Only the first machine with a folder whose id matches CresusGuid is used, and
                // all of that machine's folders are taken, not only the matching one.
                foreach (var item in Shared.Machines)
                {
                    if (item.Folders.Where(f => f.Id.ToLowerInvariant() == this.CresusGuid.ToLowerInvariant()).Any())
                    {
                        logs.Add(string.Format("local machine {0} FOUND - nr folders = {1}", item.HostName, item.Folders.Count));
                        localFolders.AddRange(item.Folders);
                        break;
                    }
                }

                logs.Add(string.Format("local Folders {0}", localFolders.Count));
                var localFilePaths = new List<string>();
                // foundIds holds the lowercase software ids already added, so a file reached
                // through several folders or exchange files is listed once, under the first path
                // seen.
                var foundIds = new List<string>();

                foreach (var folder in localFolders)
                {
                    // Cre and Salx folders add their main file and then the files named in the
                    // exchange file; a Salx folder also passes through the Salx block below.
                    if (folder.ProcessorType == ProcessorType.Cre || folder.ProcessorType == ProcessorType.Salx)
                    {
                        logs.Add(string.Format("Process Folder {0} - {1}", folder.ProcessorType, folder.Path));
                        var crFolder = Path.Combine(folder.Path, folder.FullName);

                        try
                        {
                            // A main file whose id cannot be read is logged and skipped, but its
                            // exchange file is still processed.
                            var gui = CresusExtractor.GetSoftwareId(crFolder);
                            if (!foundIds.Contains(gui.ToLowerInvariant()))
                            {
                                logs.Add("Âdd " + crFolder + " to file list");
                                localFilePaths.Add(crFolder);

                                foundIds.Add(gui.ToLowerInvariant());
                            }
                        }
                        catch (Exception)
                        {
                            logs.Add("Get id  for " + crFolder + " FAIL");
                        }

                        // Accounting (Cresus) folders use the .ecf exchange file, and Salx
                        // folders use .ecs.
                        var exchange = ".ecf";
                        if (folder.ProcessorType == ProcessorType.Salx)
                        {
                            exchange = ".ecs";
                        }

                        var ecFolder = Path.ChangeExtension(crFolder, exchange);

                        logs.Add("Read exchange from " + ecFolder);

                        if (File.Exists(ecFolder))
                        {
                            var finalEcx = ShortFileReader.ExtractCrps(TextFile.ReadAllLines(ecFolder));

                            logs.Add(string.Format($"Read {finalEcx.Count} ecxInfos"));

                            // This is the same filter as in AmandineClient.GetLinkedFiles: a
                            // single entry is kept as it is.
                            if (finalEcx.Count() != 1)
                            {
                                logs.Add("Ecx more than 1");
                                finalEcx = finalEcx.Where(ei => ei.Code != 1000000000 && ei.FileName.ToLowerInvariant() != "test.cre").ToList();
                            }

                            logs.Add(string.Format("Final nr of exchange {0}", finalEcx.Count));

                            // Quotes are stripped and each name is combined with the folder path,
                            // so a relative name resolves next to the main file; on macOS the
                            // backslashes then become forward slashes.
                            var exchangePaths = finalEcx.Select(e => e.FileName.Replace("\"", "")).Select(f => Path.Combine(folder.Path, f));
                            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                            {
                                logs.Add("IsMacOS");
                                exchangePaths = exchangePaths.Select(e => e.Replace("\\", "/"));
                            }

                            foreach (var path in exchangePaths)
                            {
                                logs.Add("can add " + path + " ?");
                                try
                                {
                                    var gui = CresusExtractor.GetSoftwareId(path);
                                    if (!foundIds.Contains(gui.ToLowerInvariant()))
                                    {
                                        logs.Add("Add " + path + " to file list");
                                        localFilePaths.Add(path);

                                        // A .cre or .nmc file also brings its .crp sibling, which
                                        // is added without checking that it exists.
                                        if ((Path.GetExtension(path) == ".cre") || (Path.GetExtension(path) == ".nmc"))
                                        {
                                            logs.Add("Add " + path + ".CRP to file list");
                                            localFilePaths.Add(Path.ChangeExtension(path, ".crp"));
                                        }

                                        foundIds.Add(gui.ToLowerInvariant());
                                    }
                                }
                                catch (Exception)
                                {
                                    logs.Add("Get id  for " + path + " FAIL");
                                    // When the id cannot be read there are two fallbacks: the path
                                    // test.cre, if it is the only exchange entry, is added with
                                    // its .crp, and a path containing .crsync uses its parent
                                    // directory name as its id.
                                    if ((path.ToLowerInvariant() == "test.cre") && (exchangePaths.Count() == 1))
                                    {
                                        logs.Add("Add " + path + " to file list");
                                        localFilePaths.Add(path);

                                        logs.Add("Add " + path + ".CRP to file list");
                                        localFilePaths.Add(Path.ChangeExtension(path, ".crp"));
                                    }
                                    else if (path.Contains(".crsync"))
                                    {
                                        // Forward slashes are turned into backslashes so both
                                        // separator styles split the same way, e.g.
                                        // D:\work\a.crsync\f00d\book.cre gives f00d.
                                        var pathId = Path.GetDirectoryName(path).Replace("/", "\\")
                                            .Split('\\').LastOrDefault();

                                        logs.Add("Id from Path " + path + " = " + pathId);

                                        if (!foundIds.Contains(pathId.ToLowerInvariant()))
                                        {
                                            logs.Add("Add " + path + " to file list");
                                            localFilePaths.Add(path);

                                            if ((Path.GetExtension(path) == ".cre") || (Path.GetExtension(path) == ".nmc"))
                                            {
                                                logs.Add("Add " + path + ".CRP to file list");
                                                localFilePaths.Add(Path.ChangeExtension(path, ".crp"));
                                            }

                                            foundIds.Add(pathId.ToLowerInvariant());
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // If the read in the Cre/Salx block succeeded, this main file's id is already
                    // in foundIds and nothing is added here.
                    if (folder.ProcessorType == ProcessorType.Salx)
                    {
                        var salaryFolder = Path.Combine(folder.Path, folder.FullName);
                        logs.Add(string.Format("Process Folder {0} - {1}", folder.ProcessorType, folder.Path));
                        try
                        {
                            var gui = CresusExtractor.GetSoftwareId(salaryFolder);
                            if (!foundIds.Contains(gui.ToLowerInvariant()))
                            {
                                logs.Add("Add " + salaryFolder + " to file list");
                                localFilePaths.Add(salaryFolder);

                                foundIds.Add(gui.ToLowerInvariant());
                            }
                        }
                        catch (Exception)
                        {
                            logs.Add("Get id  for " + salaryFolder + " FAIL");
                        }
                    }

                    // Crx folders add only their main file and its .crp sibling; no exchange file
                    // is read.
                    if (folder.ProcessorType == ProcessorType.Crx)
                    {
                        var simpleFolder = Path.Combine(folder.Path, folder.FullName);
                        logs.Add(string.Format("Process Folder {0} - {1}", folder.ProcessorType, folder.Path));
                        try
                        {
                            var gui = CresusExtractor.GetSoftwareId(simpleFolder);
                            if (!foundIds.Contains(gui.ToLowerInvariant()))
                            {
                                logs.Add("Add " + simpleFolder + " to file list");
                                localFilePaths.Add(simpleFolder);
                                logs.Add("Add " + simpleFolder + ".CRP to file list");
                                localFilePaths.Add(Path.ChangeExtension(simpleFolder, ".crp"));

                                foundIds.Add(gui.ToLowerInvariant());
                            }
                        }
                        catch (Exception)
                        {
                            logs.Add("Get id  for " + simpleFolder + " FAIL");
                        }
                    }
                }

                // Removes exact duplicate path strings and keeps the first-seen order.
                this.localFilePaths = localFilePaths.Distinct().ToList();
                logs.Add(string.Format("LocalFilePaths contains {0} paths", this.localFilePaths.Count()));

                var index = 0;
                // Writes each collected path to the log, numbered from 1.
                foreach (var path in localFilePaths)
                {
                    index++;
                    logs.Add(string.Format("{0} - {1}", index, path));
                }
            }

            // The cache is already set, so an I/O failure here propagates out of the getter, and
            // the next read returns the cached list without writing a log.
            File.WriteAllLines(pathTemp, logs);
        }
    }
}
