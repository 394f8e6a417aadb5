/*
 * Turns folder descriptions into EcxInfo records, merges them with records read back from exchange
 * files, and writes them out as tab-tagged ISO-8859-1 text files beside a main file.
 * FoldersToEcxInfos reuses the index, lock value and file line of previously known records, so
 * entries keep their identity across runs. MergeEcx then combines exchange-file records with
 * mandate records and with detached-folder records. The generators filter the result by date-range
 * overlap: Salx records go to the .ecs or .ecf file through CommonGenerator, and all other types
 * go to the .ecc file through EccGenerator. Both writers refuse a locked target, delete the target
 * when nothing overlaps, and leave the written file hidden.
 */
namespace Quanotra.Synchro.Exchange
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Quanotra.Synchro.Model;
    using Obretec.Synchro.Model;
    using System.IO;

    public static class EcxManager
    {
        /// <summary>
        /// Maps each folder to zero or more records. Compta and Nmc folders yield one Salx record
        /// named after the main folder and the folder's date range. CreditXml, SalaireXml, BvrXml
        /// and ListeFactureXml folders yield one record per contained file, and other processor
        /// types yield nothing. A null folder list gives an empty result; a null main folder throws
        /// ArgumentNullException.
        /// </summary>
        public static IEnumerable<EcxInfo> FoldersToEcxInfos(
            IEnumerable<FolderInfo>? folders,
            FolderInfo? mainFolder,
            bool removed,
            IEnumerable<EcxInfo> currentInformations)
        {
            folders = folders ?? new List<FolderInfo>();

            if (mainFolder == null)
            {
                throw new ArgumentNullException(nameof(mainFolder));
            }

            var informations = new List<EcxInfo>();

            foreach (var folder in folders)
            {
                if (folder.ProcessorType == ProcessorType.Compta || folder.ProcessorType == ProcessorType.Nmc)
                {
                    // The default location is under .crsync/exc/<folder id>. When removed is set,
                    // the path is instead taken relative to the main folder. GetRelativePath
                    // returns "." for the main folder itself, which is turned into "" so that
                    // Combine yields just the full name rather than "./name".
                    string relativePath = System.IO.Path.Combine(".crsync", "exc", folder.Id, folder.FullName);
                    if (removed)
                    {
                        string relativeFolder = System.IO.Path.GetRelativePath(mainFolder.Path, folder.Path);
                        if (relativeFolder == ".")
                        {
                            relativeFolder = "";
                        }

                        relativePath = System.IO.Path.Combine(relativeFolder, folder.FullName);
                    }

                    // The extension depends on the main folder, not on the folder being mapped: it
                    // is .ecf when the main folder is CreditXml and .ecs otherwise.
                    string extension = ".ecs";
                    if (mainFolder.ProcessorType == ProcessorType.CreditXml)
                    {
                        extension = ".ecf";
                    }

                    string startDate = folder.DateRange.First.ToStringDayMonthFullYear('-');
                    string endDate = folder.DateRange.Last.ToStringDayMonthFullYear('-');
                    // The expected name is the main folder's file name followed by the two
                    // formatted dates, e.g. "X (A ~ B).ecs", where A and B are the first and last
                    // dates with '-' separators. Both the lookup among the main folder's files and
                    // the lookup by LongFile among prior records ignore case, and the first match
                    // wins.
                    string fileName = $"{mainFolder.FileName} ({startDate} ~ {endDate}){extension}";
                    Obretec.Synchro.Model.FileInfo? matchingFile = mainFolder.Files.Where(f => string.Equals(f.ItemName, fileName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    var oldEcx = currentInformations.Where(ci => string.Equals(ci.LongFile, fileName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    if (matchingFile != null)
                    {
                        // A real index on the matching file wins. When it is -1, the prior
                        // record's index is reused if one exists, so file index -1 with old index
                        // 4 gives 4, while file index 2 gives 2 regardless. Without a prior record
                        // the lock value is 0 and the file line null.
                        var index = matchingFile.Index == -1 ? (oldEcx != null ? oldEcx.Index : matchingFile.Index) : matchingFile.Index;
                        var lockValue = oldEcx != null ? oldEcx.LockValue : 0;
                        var backup = oldEcx != null ? oldEcx.FileLine : null;
                        var ecxInfo = new EcxInfo(EcxType.Salx, relativePath, matchingFile.ItemName, folder.DateRange, backup, matchingFile.Code, index, FileStatus.Unknown, lockValue, null, 0);
                        informations.Add(ecxInfo);
                    }
                    else
                    {
                        // When no file has the expected name, the record uses the built name, code
                        // 0 and the prior index or -1. CommonGenerator.WriteText later turns code
                        // 0 into a tick-based number and index -1 into the next free index.
                        var index2 = oldEcx != null ? oldEcx.Index : -1;
                        var lockValue2 = oldEcx != null ? oldEcx.LockValue : 0;
                        var backup2 = oldEcx != null ? oldEcx.FileLine : null;
                        var ecxInfo = new EcxInfo(EcxType.Salx, relativePath, fileName, folder.DateRange, backup2, 0, index2, FileStatus.Unknown, lockValue2, null, 0);
                        informations.Add(ecxInfo);
                    }
                }
                else if (folder.ProcessorType == ProcessorType.CreditXml || folder.ProcessorType == ProcessorType.SalaireXml || folder.ProcessorType == ProcessorType.BvrXml || folder.ProcessorType == ProcessorType.ListeFactureXml)
                {
                    // Salx is only an initial value. Each of the four processor types in this
                    // branch gets its own record type here, and the same type is used to match
                    // prior records below.
                    EcxType type = EcxType.Salx;
                    switch (folder.ProcessorType)
                    {
                        case ProcessorType.BvrXml:
                            type = EcxType.Bvrx;
                            break;
                        case ProcessorType.ListeFactureXml:
                            type = EcxType.Saxx;
                            break;
                        case ProcessorType.SalaireXml:
                            type = EcxType.Facx;
                            break;
                        case ProcessorType.CreditXml:
                            type = EcxType.Lfax;
                            break;
                    }

                    foreach (Obretec.Synchro.Model.FileInfo file in folder.Files)
                    {
                        // Prior records are matched by equal date range and record type, not by
                        // name. Two files with the same range and type therefore both pick up the
                        // first such record.
                        var matchingOldEcx = currentInformations.Where(ci => object.Equals(ci.Range, file.DateRange) && ci.EcxType == type).FirstOrDefault();
                        string relativePath2 = System.IO.Path.Combine(".crsync", "exc", folder.Id, file.ItemName);
                        if (removed)
                        {
                            string relativeFolder = System.IO.Path.GetRelativePath(mainFolder.Path, folder.Path);
                            if (relativeFolder == ".")
                            {
                                relativeFolder = "";
                            }

                            relativePath2 = System.IO.Path.Combine(relativeFolder, file.ItemName);
                        }

                        // The index, lock and file-line reuse works as in the Compta branch, but
                        // the status comes from the file itself instead of Unknown.
                        var index = file.Index == -1 ? (matchingOldEcx != null ? matchingOldEcx.Index : file.Index) : file.Index;
                        var lockValue = matchingOldEcx != null ? matchingOldEcx.LockValue : 0;
                        var backup = matchingOldEcx != null ? matchingOldEcx.FileLine : null;
                        var ecxInfo = new EcxInfo(type, relativePath2, file.ItemName, file.DateRange, backup, file.Code, index, file.FileState, lockValue, null, 0);
                        informations.Add(ecxInfo);
                    }
                }
            }

            return informations;
        }

        /// <summary>
        /// All mandate records come first. Exchange records are then added under the rules below,
        /// and an exchange record that fits none of them is dropped. fromExchangeFile must not be
        /// null.
        /// </summary>
        public static IEnumerable<EcxInfo> MergeEcx(
            IEnumerable<EcxInfo> fromExchangeFile,
            IEnumerable<EcxInfo> fromMandate,
            IEnumerable<EcxInfo> detachedOthersfolders,
            IEnumerable<EcxInfo> detachedCurrentFolders)
        {
            if (fromExchangeFile == null)
            {
                throw new ArgumentNullException(nameof(fromExchangeFile));
            }

            if (!fromExchangeFile.Any() && !fromMandate.Any())
            {
                return new List<EcxInfo>();
            }

            // With no exchange records, the mandate sequence itself is returned, not a copy.
            if (!fromExchangeFile.Any())
            {
                return fromMandate;
            }

            var mergedInformationList = new List<EcxInfo>();
            mergedInformationList.AddRange(fromMandate);
            foreach (EcxInfo ecx in fromExchangeFile)
            {
                // An exchange record with this particular code and the path test.cre is discarded
                // whenever mandate records exist.
                if (ecx.Code == 1000000000 && ecx.Path.ToLowerInvariant() == "test.cre" && fromMandate.Any())
                {
                    continue;
                }

                // A record with a known status or a path outside .crsync is kept if no listed
                // record has the same code and type. A duplicate falls through to the checks below
                // rather than being skipped.
                if (ecx.Status != FileStatus.Unknown || (!ecx.Path.StartsWith(".crsync")))
                {
                    if (mergedInformationList.Where(m => m.Code == ecx.Code  && m.EcxType == ecx.EcxType).FirstOrDefault() == null)
                    {
                        mergedInformationList.Add(ecx);
                        continue;
                    }
                }

                // A Salx record is added if no listed Salx record has an equal range. Otherwise, a
                // record whose code appears in either detached list is added with status Deleted,
                // and anything else is left out.
                if (ecx.EcxType == EcxType.Salx && mergedInformationList.Where(m => object.Equals(m.Range, ecx.Range) && m.EcxType == ecx.EcxType).FirstOrDefault() == null)
                {
                    mergedInformationList.Add(ecx);
                }
                else if (detachedOthersfolders.Where(d => d.Code == ecx.Code).Any())
                {
                    var newEcx = ecx.UpdateStatus(FileStatus.Deleted);
                    mergedInformationList.Add(newEcx);
                }
                else if (detachedCurrentFolders.Where(d => d.Code == ecx.Code).Any())
                {
                    var newEcx = ecx.UpdateStatus(FileStatus.Deleted);
                    mergedInformationList.Add(newEcx);
                }
            }

            return mergedInformationList;
        }
    }

    internal class CommonGenerator
    {
        /// <summary>
        /// Rewrites the exchange file (the main path with exchangeExtension) from the Salx records
        /// whose range overlaps cresusRange. A locked file raises SyncException with FileBusy. An
        /// existing file is read first so that its header and trailing lines survive, and the
        /// backup line is written only when a new file is created.
        /// </summary>
        public static async System.Threading.Tasks.Task Generate(
            string cresusPath,
            IEnumerable<EcxInfo> linkedInfos,
            long cresusUnique,
            DateRange cresusRange,
            string? fileLine,
            Quanotra.Synchro.Utility.IO.Model.FileSystem.IFileSystem fileSystem,
            string exchangeExtension,
            string backup)
        {
            var exchangePath = Path.ChangeExtension(cresusPath, exchangeExtension);
            if (fileSystem.IsFileLocked(exchangePath, FileAccess.ReadWrite))
            {
                throw new Quanotra.Synchro.Exception.SyncException(string.Empty, Quanotra.Synchro.Exception.ErrorCode.FileBusy, exchangePath);
            }

            var existingLines = new List<string>();

            // Each run writes a timestamped text file with the exchange and main paths into a
            // folder on the desktop, creating the folder if needed.
            var logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Cresus Synchro CommonGenerator");

            if (!Directory.Exists(logFolder))
            {
                Directory.CreateDirectory(logFolder);
            }

            // Colons and slashes are replaced so the timestamp can be used in a file name.
            var date = DateTime.UtcNow.ToString().Replace(':', '-').Replace('/', '-');

            File.WriteAllText(Path.Combine(logFolder, date + ".txt"), $"ep: {exchangePath} - cp: {cresusPath}");

            if (File.Exists(exchangePath))
            {
                var reader = fileSystem.CreateReader(exchangePath);
                existingLines = (await reader.ReadLines(System.Text.Encoding.GetEncoding("iso-8859-1"), false).ConfigureAwait(false)).ToList();
                // The hidden attribute is cleared before rewriting and set again once the new
                // content is written.
                File.SetAttributes(exchangePath, FileAttributes.Normal);
            }

            var fromCresus = linkedInfos.Where(l => DateRange.Overlap(l.Range, cresusRange) && l.EcxType == EcxType.Salx);

            // With no overlapping Salx records, the exchange file is removed and nothing is
            // written; File.Delete does nothing when the file is absent.
            if (!fromCresus.Any())
            {
                File.Delete(exchangePath);
                return;
            }

            var text = new List<string>();
            var now = DateTime.Now;
            // A non-zero unique number is kept. Otherwise the current ticks are masked with
            // 805306367, giving a value from 0 up to that mask.
            long uniqueNumber = cresusUnique != 0 ? cresusUnique : DateTime.Now.Ticks & 805306367;
            // Without a stored file line, a #FILE line is built from the main path and the current
            // local date and time; a stored line is reused unchanged.
            var firstLine = (fileLine == null) ? $"#FILE\t\"{cresusPath}\"; {now.Day}/{now.Month}/{now.Year} {now:HH:mm:ss}" : fileLine ?? "";

            // An existing file keeps its first five header lines. The part this method regenerates
            // is replaced, and every line after it is carried over. The skip of 9 plus the old
            // file's #EXCHANGE and #OUTFILE line count passes over the earlier block, whatever the
            // new count is.
            if (existingLines.Any() && existingLines.Count() >= 5)
            {
                var newLines = WriteText(cresusPath, fromCresus, exchangeExtension);
                var existing = existingLines.Take(5);
                text.AddRange(existing);
                text.Add(firstLine ?? "");
                text.Add("");
                text.AddRange(newLines);
                text.Add("");
                text.Add($"#UNIQUE\t{uniqueNumber}");
                foreach (var l in existingLines.Skip(9 + existingLines.Count(x => x.StartsWith("#EXCHANGE") || x.StartsWith("#OUTFILE"))))
                {
                    text.Add(l);
                }
            }
            else
            {
                // A new file gets the #FSC header with an ECS or ECF layout, #NEXT and #VALID set
                // to 0, the #FILE line, the #EXCHANGE/#OUTFILE pairs, #UNIQUE, #SORT, the backup
                // line, #NOFUTUR and #END. Its first seven lines, plus the blank line and #UNIQUE
                // after the pairs, make up the 9 lines that the update branch skips.
                string layout = "ECS";
                if (exchangeExtension == ".ecf")
                {
                    layout = "ECF";
                }

                text = new List<string>()
                {
                    $"#FSC\t9.6.2\t{layout}",
                    "",
                    "#NEXT\t0",
                    "#VALID\t0",
                    "",
                    firstLine ?? "",
                    "",
                };
                text.AddRange(WriteText(cresusPath, fromCresus, exchangeExtension));
                text.Add("");
                text.Add($"#UNIQUE\t{uniqueNumber}");
                text.Add("");
                text.Add("#SORT\t0; 0; 0");
                text.Add(backup);
                text.Add("");
                text.Add("#NOFUTUR");
                text.Add("#END");
            }

            var writer = fileSystem.CreateWriter(exchangePath);
            await writer.WriteLines(text, false, System.Text.Encoding.GetEncoding("iso-8859-1")).ConfigureAwait(false);
            await writer.FlushAndClose().ConfigureAwait(false);
            File.SetAttributes(exchangePath, FileAttributes.Hidden);
        }

        /// <summary>
        /// Emits one #EXCHANGE and one #OUTFILE line per record, both carrying the same index and
        /// number. Records with index -1 get consecutive indexes after the current maximum: with
        /// indexes 2, -1, 5, -1 the maximum is 5, so the two missing ones become 6 and 7. Max needs
        /// at least one record, which Generate checks before calling.
        /// </summary>
        private static IEnumerable<string> WriteText(string cresusPath, IEnumerable<EcxInfo> linkedInfos, string exchangeExtension)
        {
            var maxIndex = linkedInfos.Select(e => e.Index).Max();

            string salxName = Path.GetFileNameWithoutExtension(cresusPath);
            foreach (var ecx in linkedInfos)
            {
                var index = ecx.Index;
                if (index == -1)
                {
                    index = maxIndex + 1;
                    maxIndex = index;
                }

                long number = ecx.Code;
                if (number == 0)
                {
                    // A code of 0 is replaced by masked ticks, computed separately for each
                    // record; the new number is not stored back into the record.
                    number = DateTime.Now.Ticks & 805306367;
                }

                // Dates in the #EXCHANGE name use '-' and dates in #OUTFILE use '.'.
                var first = ecx.Range.First.ToStringDayMonthYear('-');
                var last = ecx.Range.Last.ToStringDayMonthYear('-');
                var ecxOutFileRangeFirst = ecx.Range.First.ToStringDayMonthYear('.');
                var ecxOutFileRangeLast = ecx.Range.Last.ToStringDayMonthYear('.');

                yield return $"#EXCHANGE\t{index}; \"{salxName} ({first} ~ {last}){exchangeExtension}\"; {number}";
                yield return $"#OUTFILE\t{index}; {ecxOutFileRangeFirst}; {ecxOutFileRangeLast}; \"{ecx.Path}\"; {number}; {ecx.LockValue}";
            }
        }
    }

    /// <summary>
    /// Writes the .ecc file beside crePath from the non-Salx records whose range overlaps creRange.
    /// It uses the same lock check, delete-when-empty step and hidden-attribute handling as
    /// CommonGenerator, but rebuilds the file entirely and keeps nothing of its previous content.
    /// </summary>
    public class EccGenerator : IGenerator
    {
        private readonly IEnumerable<EcxInfo> linkedInfos;
        private readonly string crePath;
        private readonly DateRange creRange;
        private readonly Utility.IO.Model.FileSystem.IFileSystem fileSystem;

        public EccGenerator(
            IEnumerable<EcxInfo> linkedInfos,
            string crePath,
            DateRange creRange,
            Quanotra.Synchro.Utility.IO.Model.FileSystem.IFileSystem fileSystem)
        {
            this.linkedInfos = linkedInfos;
            this.crePath = crePath;
            this.creRange = creRange;
            this.fileSystem = fileSystem;
        }

        public async System.Threading.Tasks.Task Generate()
        {
            var eccPath = Path.ChangeExtension(this.crePath, ".ecc");
            if (fileSystem.IsFileLocked(eccPath, FileAccess.ReadWrite))
            {
                throw new Quanotra.Synchro.Exception.SyncException(string.Empty, Quanotra.Synchro.Exception.ErrorCode.FileBusy, eccPath);
            }

            if (File.Exists(eccPath))
            {
                File.SetAttributes(eccPath, FileAttributes.Normal);
            }

            var fromCre = this.linkedInfos.Where(l => DateRange.Overlap(l.Range, this.creRange) && l.EcxType != EcxType.Salx);

            if (!fromCre.Any())
            {
                File.Delete(eccPath);
                return;
            }

            List<string> text = new List<string>()
                {
                    "#FSC\t9.6.2\tECC",
                    "",
                };

            text.AddRange(this.WriteText(fromCre));
            text.Add("#END");

            var writer = this.fileSystem.CreateWriter(eccPath);
            await writer.WriteLines(text, false, System.Text.Encoding.GetEncoding("iso-8859-1")).ConfigureAwait(false);
            await writer.FlushAndClose().ConfigureAwait(false);
            File.SetAttributes(eccPath, FileAttributes.Hidden);
        }

        /// <summary>
        /// Each record yields three lines. The first is a tag line chosen by record type, holding
        /// the index, the current local date and time, the path, the code and the status as a
        /// number; then come the record's backup line and a blank line. The timestamp is taken
        /// once, so all entries share it, and the tags are the ones EccReader maps back to the same
        /// types.
        /// </summary>
        private IEnumerable<string> WriteText(IEnumerable<EcxInfo> linkedInfos)
        {
            var now = DateTime.Now;

            foreach (var ecx in linkedInfos)
            {
                long number = ecx.Code;
                int status = (int)ecx.Status;
                string type = "";
                switch (ecx.EcxType)
                {
                    case EcxType.Bvrx:
                        type = "#ECB\t";
                        break;
                    case EcxType.Lfax:
                        type = "#ECF\t";
                        break;
                    case EcxType.Facx:
                        type = "#ECS\t";
                        break;
                    case EcxType.Saxx:
                        type = "#ECX\t";
                        break;
                }

                yield return $"{type}{ecx.Index}; {now.Day}/{now.Month}/{now.Year} {now:HH:mm:ss}; \"{ecx.Path}\"; {number}; {status}";
                yield return ecx.Backup;
                yield return "";
            }
        }
    }

    /// <summary>
    /// Produces the .ecf file through CommonGenerator, passing the default DateRange as the range
    /// that records must overlap.
    /// </summary>
    public class EcfGenerator : IGenerator
    {
        private readonly IEnumerable<EcxInfo> linkedInfos;
        private readonly string facPath;
        private readonly long facUnique;
        private readonly string facFileLine;
        private readonly Utility.IO.Model.FileSystem.IFileSystem fileSystem;

        public EcfGenerator(IEnumerable<EcxInfo> linkedInfos, string facPath, long facUnique, string facFile, Quanotra.Synchro.Utility.IO.Model.FileSystem.IFileSystem fileSystem)
        {
            this.linkedInfos = linkedInfos;
            this.facPath = facPath;
            this.facUnique = facUnique;
            this.facFileLine = facFile;
            this.fileSystem = fileSystem;
        }

        public async System.Threading.Tasks.Task Generate()
        {
            await CommonGenerator.Generate(this.facPath, this.linkedInfos, this.facUnique, default, this.facFileLine, this.fileSystem, ".ecf", Constants.FacBackup(this.facPath)).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Produces the .ecs file through CommonGenerator for the Salx range given at construction; the
    /// Salx backup line is used when the file is new.
    /// </summary>
    public class EcsGenerator : IGenerator
    {
        private readonly IEnumerable<EcxInfo> linkedInfos;
        private readonly string salxPath;
        private readonly DateRange salxRange;
        private readonly long salxUnique;
        private readonly string salxFileLine;
        private readonly Utility.IO.Model.FileSystem.IFileSystem fileSystem;

        public EcsGenerator(
            IEnumerable<EcxInfo> linkedInfos,
            string salxPath,
            DateRange salxRange,
            long salxUnique,
            string salxFile,
            Quanotra.Synchro.Utility.IO.Model.FileSystem.IFileSystem fileSystem)
        {
            this.linkedInfos = linkedInfos;
            this.salxPath = salxPath;
            this.salxRange = salxRange;
            this.salxUnique = salxUnique;
            this.salxFileLine = salxFile;
            this.fileSystem = fileSystem;
        }

        public async System.Threading.Tasks.Task Generate()
        {
            await CommonGenerator.Generate(this.salxPath, this.linkedInfos, this.salxUnique, this.salxRange, this.salxFileLine, this.fileSystem, ".ecs", Constants.SalxBackup(this.salxPath)).ConfigureAwait(false);
        }
    }
}
