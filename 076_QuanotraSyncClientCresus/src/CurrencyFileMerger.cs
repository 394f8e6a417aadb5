/*
 * Merges the .tcc rate files of the accounting folder picked by GetComptaWithTcc with the copies
 * downloaded through the engine's BucketAgent, this machine's backup exchange folders and its own
 * compta folder. Synchronize drives each file through ReadTcc, MergeLocalWithRemote (which calls
 * MergeTcc, MergeYearRate and MergeRate), WriteMergedTcc, CopyMergedInLocal and
 * UpdateConfiguration. Rate conflicts are kept in errorInfo and the ThrowError flag, instance
 * state that lasts across files, and can end the merge with a SyncException. UpdateConfiguration
 * replaces the config field, so the folder and machine are looked up again after each file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Alririo.Localization;
using Quanotra.Bucket.HttpClient;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelClient.Results;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Date;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Cresus;
using Quanotra.Sync.Client.Environment;
using Quanotra.Sync.Client.Exception;
using Quanotra.Sync.Common;
using Quanotra.Utility;
using NGettext;
using FileInfo = Quanotra.Mandate.Model.Structure.FileInfo;
using MachineInfo = Quanotra.Mandate.Model.Structure.MachineInfo;

namespace Quanotra.Sync.Client.Cresus
{
    public class CurrencyFileMerger
    {
        /// <summary>
        /// Working copy of the configuration, taken from the engine at construction and replaced by
        /// UpdateConfiguration after each merged file; GetComptaWithTcc and the local-folder
        /// lookups read this copy.
        /// </summary>
        private Quanotra.Mandate.Model.Structure.ConfigurationInfo config;

        private SyncEngine engine;
        /// <summary>
        /// Conflicts recorded by MergeRate; entries are only ever added, so the list grows over the
        /// instance's lifetime and a later error message also lists conflicts from earlier files.
        /// </summary>
        private List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.RateError> errorInfo;

        /// <summary>
        /// Raised by MergeRate when two different non-zero rates meet, and lowered again only when
        /// the conflicting copy is the compta file; MergeLocalWithRemote throws while it is set,
        /// and it carries over to later files.
        /// </summary>
        public bool ThrowError
        {
            get;
            private set;
        }


        public CurrencyFileMerger(SyncEngine engine)
        {
            this.engine = engine;
            this.config = engine.SettingsSync.ConfigurationInfo;

            this.errorInfo = new List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.RateError>();
        }

        /// <summary>
        /// Returns bucket item name (compta id, '-', file name) mapped to the merged temp file to
        /// upload; empty when no Cre or Mch folder in the shared configuration holds a .tcc. A
        /// RequestException skips only the current file, while a SyncException from a rate conflict
        /// leaves the method.
        /// </summary>
        public async Task<Dictionary<string, string>> Synchronize(CancellationToken ct)
        {
            var folder = config.Shared.Folders.Where(f => f.ProcessorType == ProcessorType.Cre || f.ProcessorType == ProcessorType.Mch).SelectMany(f => f.Files);

            bool isTccContained = folder.Any(f => f.IsTcc());

            if (!isTccContained)
            {
                return new Dictionary<string, string>();
            }

            Quanotra.Mandate.Model.Structure.FolderInfo compta;
            Quanotra.Mandate.Model.Structure.MachineInfo machine;
            GetComptaWithTcc(out compta, out machine);

            var currencyFiles = compta.Files.Where(f => f.IsTcc());

            var fileToUpload = new Dictionary<string, string>();

            // Downloads once before the loop; each .tcc is then matched by item name, so id 'A1'
            // with file 'rates.tcc' looks for 'A1-rates.tcc'.
            var downloadedData = await engine.BucketAgent.DownloadMultipleFiles(ct, "syn", 0, -1, -1);

            // The sequence is built on the Files list of the folder picked before the loop, so
            // reassigning compta below does not change what is enumerated, though the path and
            // name lookups use the refreshed compta.
            foreach (var tcc in currencyFiles)
            {
                try
                {
                    var localPath = System.IO.Path.Combine(compta.Path, tcc.ItemName);

                    string remotePath = downloadedData.Files.Where(d => d.Key.itemName.Equals(compta.Id + '-' + tcc.ItemName)).Select(i => i.Value).FirstOrDefault();

                    // A .tcc with no downloaded counterpart is left as it is and is not uploaded.
                    if (!string.IsNullOrEmpty(remotePath))
                    {
                        // The downloaded file's attributes are saved before being reset to Normal,
                        // and the saved set is later applied to each local copy.
                        var currentAttributes = System.IO.File.GetAttributes(remotePath);
                        System.IO.File.SetAttributes(remotePath, System.IO.FileAttributes.Normal);

                        var localTcc = ReadTcc(remotePath);

                        var mergedTcc = MergeLocalWithRemote(localTcc, compta.Id, tcc.ItemName, localPath);
                        var mergedPath = WriteMergedTcc(mergedTcc);

                        CopyMergedInLocal(mergedPath, compta.Id, tcc.ItemName, currentAttributes);

                        fileToUpload[compta.Id + '-' + tcc.ItemName] = mergedPath;

                        await UpdateConfiguration(mergedPath, tcc, compta, machine);

                        // UpdateConfiguration installs a new configuration, and its machine
                        // argument is only a local reference, so both are fetched again to point
                        // at the updated objects.
                        GetComptaWithTcc(out compta, out machine);
                    }
                }
                catch (RequestException)
                {
                }
            }

            return fileToUpload;
        }



        /// <summary>
        /// Scans every machine's Cre and Mch folders and keeps the one holding a .tcc whose
        /// DateRange is Newer than the best so far, starting from a 1900-01-01 range. Both outputs
        /// stay null when no such folder exists.
        /// </summary>
        public void GetComptaWithTcc(out FolderInfo compta, out MachineInfo machine)
        {
            compta = null;
            machine = null;
            DateRange tccDateRange = new DateRange(new Date(1900, 1, 1), new Date(1900, 1, 1));

            foreach (var currentMachine in config.Shared.Machines)
            {
                var folderBackup = currentMachine.Folders.Where(f => f.ProcessorType == ProcessorType.Cre || f.ProcessorType == ProcessorType.Mch);

                foreach (var folder in folderBackup)
                {
                    bool isTccContained = folder.Files.Any(f => f.IsTcc());

                    if (isTccContained)
                    {
                        if (folder.DateRange.Newer(tccDateRange))
                        {
                            machine = currentMachine;
                            compta = folder;
                            tccDateRange = folder.DateRange;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses a .tcc into a year-to-currencies map; a missing file gives an empty map. Each row
        /// is tab-separated: ISO, unit, twelve monthly rates, field 14 skipped, country at index
        /// 15, which is the layout WriteMergedTcc produces.
        /// </summary>
        public Dictionary<int, List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo>> ReadTcc(string path)
        {
            if (!File.Exists(path))
            {
                return new Dictionary<int, List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo>>();
            }

            var tccInfos = new Dictionary<int, List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo>>();

            string[] lines = TextFile.ReadAllLines(path);

            int year = 0;
            List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo> yearCurrencyInfos = new List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo>();

            foreach (var line in lines)
            {
                // Rows before the first YEAR line fall under year 0, a YEAR with no rows is not
                // stored, and a repeated year replaces the earlier block.
                if (line.StartsWith("YEAR"))
                {
                    if (yearCurrencyInfos.Count > 0)
                    {
                        tccInfos[year] = yearCurrencyInfos;
                    }

                    // Throws when the text after '=' is missing or not an integer.
                    year = int.Parse(line.Split('=')[1], CultureInfo.InvariantCulture);
                    yearCurrencyInfos = new List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo>();
                    continue;
                }
                if (line.Length > 0)
                {
                    // A row with fewer than 16 fields throws at index 15, so every stored row
                    // carries exactly twelve months.
                    var splittedLine = line.Split('\t');

                    var months = splittedLine.Skip(2).Take(12).ToArray();

                    var currencyInfo = new Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo(splittedLine[0], splittedLine[1], months, splittedLine[15]);
                    yearCurrencyInfos.Add(currencyInfo);
                }
            }

            if (yearCurrencyInfos.Count > 0)
            {
                tccInfos[year] = yearCurrencyInfos;
            }

            return tccInfos;
        }

        /// <summary>
        /// Starts from the downloaded rates, merges in the copy from each of this machine's
        /// CresusBackup and PchCresusBackup exchange folders, then the live compta file if this
        /// machine has the compta folder. Each copy is passed as MergeTcc's first argument, so it
        /// takes the 'changes' side in MergeRate; only the compta merge passes isCompta, letting
        /// its rates win conflicts.
        /// </summary>
        private Dictionary<int, List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo>> MergeLocalWithRemote(Dictionary<int, List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo>> tccInfos, string comptaId, string tccName, string tccPath)
        {
            var local = engine.Host.MachineId;

            // When GetLocal returns null the list is empty, so no backup is merged and the compta
            // file is not read.
            var localFolders = config.Shared.GetLocal(local)?.Folders ?? new List<FolderInfo>();

            var backupFolders = localFolders.Where(f => f.ProcessorType == ProcessorType.CresusBackup || f.ProcessorType == ProcessorType.PchCresusBackup);

            foreach (var folder in backupFolders)
            {
                string folderIdPath = System.IO.Path.Combine(Quanotra.Sync.Storage.InternalFolder.GetOrCreateExchangeId(folder.Path, config.Id, comptaId), tccName);

                var remoteTcc = ReadTcc(folderIdPath);

                tccInfos = MergeTcc(remoteTcc, tccInfos);
            }

            bool isLocalComptaExist = localFolders.Any(l => l.Id == comptaId);
            if (isLocalComptaExist)
            {
                var localTcc = ReadTcc(tccPath);
                tccInfos = MergeTcc(localTcc, tccInfos, true);
            }

            // A conflict during the compta merge lowers the flag, including one raised by an
            // earlier backup merge, while its entries stay in errorInfo.
            if (ThrowError)
            {
                StringBuilder stringBuilder = new StringBuilder();
                ICatalog catalog = CatalogRepository.Default.GetCatalog<CurrencyFileMerger>(SyncConfiguration.Current.Culture);

                stringBuilder.AppendLine(catalog.GetString("Different Rate for : "));

                // Lists at most five conflicts and adds '...' only when a sixth exists; seven
                // conflicts give five lines and '...'.
                int count = 0;
                foreach (var error in errorInfo)
                {
                    if (count == 5)
                    {
                        stringBuilder.AppendLine(@"...");
                        break;
                    }

                    count++;
                    stringBuilder.AppendLine(catalog.GetString("Year {0} Month {1} Iso {2} OldRate {3} NewRate {4} ", error.Year, error.Month, error.Iso, error.OldRate, error.NewRate));
                }

                throw new SyncException(stringBuilder.ToString());
            }

            return tccInfos;
        }

        /// <summary>
        /// Writes the merged file into each of this machine's backup exchange folders and into the
        /// Cre or Mch folder whose id matches the compta, overwriting any existing copy; other
        /// folders are skipped.
        /// </summary>
        private void CopyMergedInLocal(string merged, string comptaId, string tccName, FileAttributes fileAttributes)
        {
            var localMachine = engine.Host.MachineId;

            var localFolders = config.Shared.GetLocal(localMachine)?.Folders ?? new List<FolderInfo>();

            foreach (var folder in localFolders)
            {
                string folderIdPath = null;
                if (folder.ProcessorType == ProcessorType.CresusBackup || folder.ProcessorType == ProcessorType.PchCresusBackup)
                {
                    folderIdPath = System.IO.Path.Combine(Quanotra.Sync.Storage.InternalFolder.GetOrCreateExchangeId(folder.Path, config.Id, comptaId), tccName);
                }
                else if (folder.ProcessorType == ProcessorType.Cre || folder.ProcessorType == ProcessorType.Mch)
                {
                    if (folder.Id == comptaId)
                    {
                        folderIdPath = System.IO.Path.Combine(folder.Path, tccName);
                    }
                }

                if (!string.IsNullOrEmpty(folderIdPath))
                {
                    // Clears attributes such as read-only on an existing target before it is
                    // overwritten; the attributes saved from the downloaded file are applied after
                    // the copy.
                    if (File.Exists(folderIdPath))
                    {
                        System.IO.File.SetAttributes(folderIdPath, System.IO.FileAttributes.Normal);
                    }

                    TextFile.ExecuteCopyFile(merged, folderIdPath, overwrite: true);

                    System.IO.File.SetAttributes(folderIdPath, fileAttributes);
                }
            }
        }

        /// <summary>
        /// Stores the merged file's CRC32 and this machine as changer on the .tcc entry, rebuilds
        /// the compta file list with that entry first, then pushes the new folder, machine and
        /// shared info into a new configuration kept here and handed to the engine's settings.
        /// </summary>
        private async Task UpdateConfiguration(string merged, Quanotra.Mandate.Model.Structure.FileInfo tcc, Quanotra.Mandate.Model.Structure.FolderInfo compta, Quanotra.Mandate.Model.Structure.MachineInfo machine)
        {
            uint crc32 = 0;
            // FileShare.ReadWrite lets the checksum read proceed while another handle has the temp
            // file open.
            using (var stream = new System.IO.FileStream(merged, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                crc32 = await Quanotra.Utility.Crc32.Crc32.ComputeChecksum(stream);
            }

            var local = engine.Host.MachineId;

            FileInfo changedTcc = tcc
                                .With(addEntries: null, removeEntries: null, crc32: crc32, status: null)
                                .WithLocalChanger(local);

            var tccList = new List<FileInfo>();
            tccList.Add(changedTcc);

            foreach (var file in compta.Files)
            {
                // The old entry is dropped by reference, so tcc must be the very instance held in
                // compta.Files; any other instance leaves both the old and the new entry in the
                // list.
                if (!object.ReferenceEquals(file, tcc))
                {
                    tccList.Add(file);
                }
            }

            var folder = compta.Apply(tccList);
            // Reassigning the parameter does not reach the caller, which fetches the machine again
            // through GetComptaWithTcc.
            machine = machine.Update(folder);

            var newShareInfo = config.Shared.Update(machine);

            this.config = config.With(newShareInfo);

            this.engine.SettingsSync.UpdateConfigurationInfo(config);
        }

        /// <summary>
        /// Merges twelve monthly rates, 'changes' from the incoming copy and 'baseChanges' from the
        /// result so far. Equal values keep the base; an empty or '0.000000' side yields the other,
        /// so '1.080000' against '' gives '1.080000'. Only that exact text counts as zero. Both
        /// arrays need twelve entries and changes entries must be non-null.
        /// </summary>
        private string[] MergeRate(string[] changes, string[] baseChanges, bool isCompta, string year, string iso)
        {
            string[] newChanges = new string[12];
            for (int i = 0; i < 12; i++)
            {
                if (!changes[i].Equals(baseChanges[i]))
                {
                    if (string.IsNullOrEmpty(changes[i]) || changes[i].Equals("0.000000"))
                    {
                        newChanges[i] = baseChanges[i];
                    }
                    else if (string.IsNullOrEmpty(baseChanges[i]) || baseChanges[i].Equals("0.000000"))
                    {
                        newChanges[i] = changes[i];
                    }
                    else
                    {
                        // The month name comes from the configured culture at i + 1, so index 0 is
                        // the first month. The compta copy lowers the flag and keeps its value;
                        // otherwise the slot stays null.
                        this.ThrowError = true;

                        var culture = new CultureInfo(SyncConfiguration.Current.Culture);

                        var monthName = culture.DateTimeFormat.GetMonthName(i + 1);

                        var error = new Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.RateError(year, monthName, baseChanges[i], changes[i], iso);
                        this.errorInfo.Add(error);

                        if (isCompta)
                        {
                            this.ThrowError = false;
                            newChanges[i] = changes[i];
                        }
                    }
                }
                else
                {
                    newChanges[i] = baseChanges[i];
                }
            }

            return newChanges;
        }

        /// <summary>
        /// Merges one year's rows by ISO code: rows of 'currencies' come first in their order,
        /// matched ones with merged months and their own unit and country, unmatched ones as they
        /// are; unmatched base rows follow.
        /// </summary>
        private List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo> MergeYearRate(List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo> currencies, List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo> baseMoney, bool isCompta, string year)
        {
            List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo> newCurrencyInfos = new List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo>();
            var baseIsoCi = baseMoney.Select(b => b.Iso).ToList();
            foreach (var mny in currencies)
            {
                if (baseIsoCi.Contains(mny.Iso))
                {
                    // If the base holds an ISO twice, SelectMany joins both month arrays into 24
                    // entries and MergeRate reads only the first twelve.
                    var baseMonths = baseMoney.Where(b => b.Iso.Equals(mny.Iso)).SelectMany(b => b.Months).ToArray();
                    var newChanges = MergeRate(mny.Months, baseMonths, isCompta, year, mny.Iso);
                    var newCurrencyInfo = new Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo(mny.Iso, mny.Unit, newChanges, mny.Country);
                    newCurrencyInfos.Add(newCurrencyInfo);
                    // Removes one occurrence, so a base ISO listed twice is still appended once at
                    // the end, and when the base has an ISO once a second row with it in
                    // 'currencies' is added unmerged.
                    baseIsoCi.Remove(mny.Iso);
                }
                else
                {
                    newCurrencyInfos.Add(mny);
                }
            }

            if (baseIsoCi.Count > 0)
            {
                foreach (var bIso in baseIsoCi)
                {
                    var baseMny = baseMoney.Where(b => b.Iso.Equals(bIso)).FirstOrDefault();
                    newCurrencyInfos.Add(baseMny);
                }
            }

            return newCurrencyInfos;
        }

        /// <summary>
        /// Combines two year maps: years in both go through MergeYearRate with 'local' as the
        /// changes side, years in only one map are copied with their lists shared rather than
        /// cloned. Returns a new dictionary and leaves both inputs unchanged.
        /// </summary>
        public Dictionary<int, List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo>> MergeTcc(Dictionary<int, List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo>> local, Dictionary<int, List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo>> baseTcc, bool isCompta = false)
        {
            var newTccInfo = new Dictionary<int, List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo>>();
            var baseYears = baseTcc.Keys.ToList();
            foreach (var yearRate in local)
            {
                var year = yearRate.Key;
                if (baseTcc.ContainsKey(year))
                {
                    var currencies = MergeYearRate(yearRate.Value, baseTcc[year], isCompta, year.ToString(CultureInfo.InvariantCulture));
                    newTccInfo[year] = currencies;
                    baseYears.Remove(year);
                }
                else
                {
                    newTccInfo[yearRate.Key] = yearRate.Value;
                }
            }

            if (baseYears.Count > 0)
            {
                foreach (var year in baseYears)
                {
                    newTccInfo[year] = baseTcc[year];
                }
            }

            return newTccInfo;
        }

        /// <summary>
        /// Writes the map to a new temp file through TextFile.ManageFile with WritingType.Hidden
        /// and returns its path. Each year gives a 'YEAR=n' line, then one row per currency: ISO,
        /// unit, each month followed by a tab, one more tab and the country. Years follow the
        /// dictionary's enumeration order, unsorted.
        /// </summary>
        private string WriteMergedTcc(Dictionary<int, List<Quanotra.Sync.Client.ExchangeFiles.CresusFileIO.CurrencyInfo>> allTcc)
        {
            List<string> newFile = new List<string>();
            string newFilePath = Path.GetTempFileName();

            StringBuilder stringBuilder = new StringBuilder();
            foreach (var yearRate in allTcc)
            {
                newFile.Add($"YEAR={yearRate.Key}");

                foreach (var currenty in yearRate.Value)
                {
                    // One builder is reused across rows, so it must be emptied before each row.
                    stringBuilder.Clear();
                    stringBuilder.Append(currenty.Iso);
                    stringBuilder.Append("\t");
                    stringBuilder.Append(currenty.Unit);
                    stringBuilder.Append("\t");

                    foreach (var b in currenty.Months)
                    {
                        stringBuilder.Append(b);
                        stringBuilder.Append("\t");
                    }

                    // This extra tab creates the empty field 14 that ReadTcc skips, putting the
                    // country at index 15.
                    stringBuilder.Append("\t");
                    stringBuilder.Append(currenty.Country);
                    newFile.Add(stringBuilder.ToString());
                }
            }

            TextFile.ManageFile(newFilePath, newFile, WritingType.Hidden);
            return newFilePath;
        }
    }
}
