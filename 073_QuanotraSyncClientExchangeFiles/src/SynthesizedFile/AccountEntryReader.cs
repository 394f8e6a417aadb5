/*
 * Parses an account-entry text file in one pass into per-key entry counts and a flat list of entry
 * dates. A #SERIE line starts a new series, an #ECC line sets a block's timestamp and position,
 * and the plain lines after an #ECC header are counted as entries. Whenever a block or series
 * closes with entries in it, an EccInfo keyed by series or position is recorded. A missing file
 * yields an empty dictionary and an empty date list.
 */
using System.IO;
using System.Collections.Generic;
using System;
using System.Globalization;
using Quanotra.Mandate.Model;
using Quanotra.Sync.Client.ExchangeFiles.CresusFileIO;
using Quanotra.Utility;

namespace Quanotra.Sync.Client.ExchangeFiles.SynthesizedFile
{
    public static class AccountEntryReader
    {
        /// <summary>
        /// Gets list of day that at least one account entries where imported
        /// Also gets file info to regenerate its ecs
        /// </summary>
        /// <param name="path"></param>
        /// <param name="version"></param>
        /// <param name="dateEntries"></param>
        /// <returns></returns>
        public static Dictionary<int, EccInfo> Read(string path, int version, out List<DateTime> dateEntries)
        {
            dateEntries = new List<DateTime>();
            Dictionary<int, EccInfo> fileInfoes = new Dictionary<int, EccInfo>();
            if (!System.IO.File.Exists(path))
                return fileInfoes;
            var allLines = TextFile.ReadAllLines(path);

            // count holds the entries since the last flush. hasEccHeader gates entry lines, so
            // text between a #SERIE line and its first #ECC is ignored.
            DateTime currentDate = default;
            int count = 0, currentSerie = 0, currentEccPosition = 0;
            bool hasEccHeader = false;
            
            foreach (string line in allLines)
            { 
                if (line.StartsWith("#SERIE"))
                {
                    if (count > 0)
                    {
                        fileInfoes[currentSerie] = new EccInfo(currentDate, currentSerie, count, version);
                    }

                    // The number runs from the eighth character up to the first semicolon, so a
                    // line such as #SERIE 3;x gives 3. A non-numeric value throws FormatException.
                    currentSerie = int.Parse(line.Substring(7).Split(';')[0],
                        CultureInfo.InvariantCulture);

                    count = 0;
                    hasEccHeader = false;
                } 
                else if (line.StartsWith("#ECC"))
                {
                    // A second #ECC inside the same series flushes the previous block under its
                    // ECC position, not under the series number.
                    if (hasEccHeader)
                    {
                        if (count > 0)
                        {
                            fileInfoes[currentEccPosition] = new EccInfo(currentDate, currentEccPosition, count, version);
                        }

                        count = 0;
                    }

                    var eccSplited = line.Split(';');
                    // The second semicolon field is the block position and the third its
                    // timestamp. Both must parse exactly, or the read throws.
                    currentDate = DateTime.ParseExact(eccSplited[2].Trim(), "d.M.yyyy H:m:s", 
                        CultureInfo.InvariantCulture);
                    currentEccPosition = int.Parse(eccSplited[1], 
                        CultureInfo.InvariantCulture);

                    hasEccHeader = true;
                }
                else if (hasEccHeader && line.Length > 0)
                {
                    // Inside a block, further #-lines are skipped. Every other non-empty line must
                    // start with a ten-character d.M.yyyy date such as 05.03.2021, which is added
                    // to dateEntries even when it repeats.
                    if (line[0].Equals('#')) continue;
                    var date = DateTime.ParseExact(line.Substring(0, 10), "d.M.yyyy",
                        CultureInfo.InvariantCulture);

                    dateEntries.Add(date);

                    count++;
                }
            }

            if (count > 0)
            {
                // The last open block is keyed by its series, or by its ECC position when no
                // #SERIE line set one; for example, series 0 with position 5 gives key 5.
                int pos = currentSerie == 0 ? currentEccPosition : currentSerie;
                fileInfoes[pos] = new EccInfo(currentDate, pos, count, version);
            }

            return fileInfoes;
        }
    }
}
