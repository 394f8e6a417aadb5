/*
 * Static helpers that check exchange-file folders before a sync step. They find the dated
 * long-name exchange files next to a processor's data file and match them against an accounting
 * range. They also gather the ranges of Cre and Mch folders across machines, and stop the step
 * with a localized SyncException when a file is locked. GetLongFiles builds the path-to-range map
 * that HasLongFileForRange then searches, and the helpers share no state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Date;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Exception;
using Quanotra.Sync.Client.ExchangeFiles.CresusFileIO;
using NGettext;
using Quanotra.Sync.Common;
using Alririo.Localization; 
using Quanotra.Utility;
using Quanotra.Utility.IO.Model.FileSystem;

namespace Quanotra.Sync.Client.ExchangeFiles
{
    public class ExchangeFileCheck
    {
        public static Dictionary<string, DateRange> GetLongFiles(FolderInfo cresusFolder, IFileSystem fileSystem)
        {
            var longFiles = new Dictionary<string, DateRange>();

            // Each handled processor type maps to one extension pattern. Any other type, Cre and
            // Mch included, ends the method early with an empty dictionary.
            string ext = null;
            switch (cresusFolder.ProcessorType)
            {
                case ProcessorType.Salx:
                    ext = "*.ecs";
                    break;
                case ProcessorType.Fac:
                    ext = "*.ecf";
                    break;
                case ProcessorType.Crb:
                    ext = "*.ecb";
                    break;
                default:
                    return longFiles;
            }

            // Only the folder itself is searched. A file is kept when LongShortUtils accepts it as
            // a long name for the folder's own FileName, and its range is taken from the bare file
            // name rather than the full path.
            foreach (var filePath in fileSystem.GetFiles(cresusFolder.Path, ext, SearchOption.TopDirectoryOnly))
            {
                if (LongShortUtils.IsCompatibleLongName(filePath, cresusFolder.FileName))
                {
                    var dateRange = LongShortUtils.ExtractDate(Path.GetFileName(filePath));
                    longFiles[filePath] = dateRange;
                }
            }

            Trace.WriteLine($"-> Sync.CommonAction(LongFiles {longFiles} found in {cresusFolder})");
            return longFiles;
        }

        public static bool HasLongFileForRange(DateRange crpRange, Dictionary<string, DateRange> longFiles,
            out IEnumerable<string> longFileInRange)
        {
            var b = false;
            var inRanges = new List<string>();
            foreach (var item in longFiles)
            {
                // Ranges must be equal, not merely overlapping. Every matching path is collected,
                // so the out list can hold several files, and it is empty rather than null when
                // none match.
                if (item.Value.Equals(crpRange))
                {
                    inRanges.Add(item.Key);
                    b = true;
                }
            }

            longFileInRange = inRanges;
            return b;
        }

        public static List<DateRange> GetRanges(IReadOnlyList<MachineInfo> machines)
        {
            // Ranges are kept as found: one per Cre or Mch folder across all machines, with
            // duplicates and overlaps left in and other processor types ignored.
            var rangesWithOverlappings = new List<DateRange>();

            foreach (var mac in machines)
            {
                foreach (var folder in mac.Folders)
                {
                    if (folder.ProcessorType == ProcessorType.Cre ||
                        folder.ProcessorType == ProcessorType.Mch)
                        rangesWithOverlappings.Add(folder.DateRange);
                }
            }

            return rangesWithOverlappings;
        }

        /// <summary>
        /// Resolved again on each access, so the catalog follows the culture
        /// SyncConfiguration.Current holds at the moment of the call.
        /// </summary>
        private static NGettext.ICatalog Catalog => CatalogRepository.Default.GetCatalog<ExchangeFileCheck>(SyncConfiguration.Current.Culture);

        /// <summary>
        /// Never returns true: a locked file raises a SyncException with ErrorCode.Locked, so
        /// callers must catch it rather than test the result.
        /// </summary>
        public static bool IsFileLocked(string filePath)
        {
            if (FileAndDirectory.IsFileLocked(filePath))
            {
                Trace.WriteLine($"-> Sync.CommonAction(File {filePath} locked)");
                throw new SyncException(Catalog.GetString("File {0} is beeing used - Retry later", filePath), ErrorCode.Locked);
            }

            return false;
        }
    }
}
