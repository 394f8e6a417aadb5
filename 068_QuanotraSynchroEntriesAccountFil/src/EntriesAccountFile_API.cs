/*
 * Finds the entries-account files stored beside a Cresus file and reads their exchange
 * information. GetCompatibleLongFiles maps the Cresus extension to a search pattern, lists that
 * folder through the injected file system and keeps the long, compatible matches. The path-based
 * public methods build on that list, reading each file with EntriesUtils or probing it with
 * AccountEntryCounter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quanotra.Synchro.EntriesAccount;
using Quanotra.Synchro.Model;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;

namespace Quanotra.Synchro.EntriesAccountFile
{
    public class EntriesAccountFile_API
    {
        private readonly IFileSystem fileSystem;

        public EntriesAccountFile_API(IFileSystem fileSystem)
        {
            this.fileSystem = fileSystem;
        }

        /// <summary>
        /// Files whose exchange info reads as null are dropped. The rest are sorted by the date
        /// EntriesUtils extracts from each path.
        /// </summary>
        public IDictionary<string, EcxInfo> GetInfosForExchange(string cresusFilePath)
        {
            Dictionary<string, EcxInfo> supportedVersions = new Dictionary<string, EcxInfo>();

            foreach (string file in GetCompatibleLongFiles(cresusFilePath))
            {
                EcxInfo info = EntriesUtils.ReadExchangeInfos(fileSystem, file);

                if (info != null)
                {
                    supportedVersions[file] = info;
                }
            }
            return supportedVersions
                .OrderBy(kp => EntriesUtils.ExtractDateFrom(kp.Key))
                .ToDictionary(kp => kp.Key, kp => kp.Value);
        }

        /// <summary>
        /// Unlike the path overload, this applies no compatibility filter and no date ordering. A
        /// path given twice ends up as one entry, because the indexer overwrites it.
        /// </summary>
        public IDictionary<string, EcxInfo> GetInfosForExchange(IEnumerable<string> entriesFiles)
        {
            if (entriesFiles == null)
            {
                throw new ArgumentNullException(nameof(entriesFiles));
            }

            Dictionary<string, EcxInfo> supportedVersions = new Dictionary<string, EcxInfo>();

            foreach (string file in entriesFiles)
            {
                EcxInfo info = EntriesUtils.ReadExchangeInfos(fileSystem, file);

                if (info != null)
                {
                    supportedVersions[file] = info;
                }
            }
            return supportedVersions;
        }

        /// <summary>
        /// Returns at the first file whose counter reports entries. With no compatible files, as
        /// for ".cre" or ".nmc", the result is false.
        /// </summary>
        public bool HasAccountEntries(string cresusFile, int version)
        {
            if (cresusFile == null)
            {
                throw new ArgumentNullException(nameof(cresusFile));
            }

            IEnumerable<string> files = GetCompatibleLongFiles(cresusFile);
            bool hasTransactions = false;

            foreach (string file in files)
            {
                hasTransactions = new AccountEntryCounter(file, version).HasEntries(fileSystem);

                if (hasTransactions)
                {
                    break;
                }
            }

            return hasTransactions;
        }

        public IEnumerable<string> GetCompatibleLongFiles(string cresusFilePath)
        {
            List<string> files = new List<string>();

            string extension = Path.GetExtension(cresusFilePath);

            string pattern;
            // Each Cresus extension pairs with one entries extension, so "books.crx" searches for
            // "*.ecx". The switch is case-sensitive, so ".CRX" reaches the default case and
            // throws.
            switch (extension)
            {
                case ".salx":
                    pattern = "*.ecs";
                    break;
                case ".fac":
                    pattern = "*.ecf";
                    break;
                case ".crb":
                    pattern = "*.ecb";
                    break;
                case ".crx":
                    pattern = "*.ecx";
                    break;
                // These two types yield an empty list without touching the disk.
                case ".cre":
                case ".nmc":
                    return new List<string>();
                default:
                    throw new Exception("Extension " + extension + " do not contains entries account files");
            }

            string directory = Path.GetDirectoryName(cresusFilePath);
            // A missing folder gives an empty list rather than an error. This check calls
            // Directory.Exists on the real disk, not fileSystem.
            if (!Directory.Exists(directory))
            {
                return files;
            }

            // Subfolders are not searched.
            IEnumerable<string> foundFiles = fileSystem.GetFiles(directory, pattern, SearchOption.TopDirectoryOnly);
            foreach (string file in foundFiles)
            {
                if (EntriesUtils.IsLongFile(file) && EntriesUtils.IsCompatible(file, cresusFilePath))
                {
                    files.Add(file);
                }
            }

            return files;
        }
    }
}
