/*
 * Helpers for entries files whose names end in a parenthesised range such as "Name (dd-dd-dddd ~
 * dd-dd-dddd).ext". Three of them work from the file name alone: one detects that form, one takes
 * the start date and one matches the name part against another file's name. ReadExchangeInfos
 * reads a file's header lines up to the first #SERIE or #ECC line. ParseLines then builds an
 * EcxInfo from the #FILE, #OUTFILE, #EXCHANGE, #UNIQUE and #BACKUP lines, and any parse failure
 * turns into a null result.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Quanotra.Synchro.Exchange.Common;
using Quanotra.Synchro.Model;
using Quanotra.Synchro.Utility.IO.Model;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;
using Obretec.Synchro.Model;

namespace Quanotra.Synchro.EntriesAccount
{
    public static class EntriesUtils
    {
        public static bool IsLongFile(string filePath)
        {
            var fileName = Path.GetFileName(filePath);
            // The name must contain "(", two digit groups of 2-2-4 digits joined by " ~ ", then
            // ")" and a dot.
            var regex = new Regex(".*[(]\\d\\d-\\d\\d-\\d\\d\\d\\d ~ \\d\\d-\\d\\d-\\d\\d\\d\\d[)]\\..*");
            return regex.IsMatch(fileName);
        }

        public static DateTime ExtractDateFrom(string filePath)
        {
            var fileName = Path.GetFileName(filePath);
            var regex = new Regex(".*[(](\\d\\d-\\d\\d-\\d\\d\\d\\d ~ \\d\\d-\\d\\d-\\d\\d\\d\\d)[)]\\..*");
            var match = regex.Match(fileName);
            if (match.Success)
            {
                // Only the text before "~" is parsed, trimmed, as dd-MM-yyyy. The regex checks
                // digits only, so an impossible day or month makes ParseExact throw
                // FormatException.
                return DateTime.ParseExact(match.Groups[1].Value.Split("~")[0].Trim(), "dd-MM-yyyy", CultureInfo.InvariantCulture);
            }
            else
            {
                // If the name does not match, the current local time is returned instead of
                // throwing.
                return DateTime.Now;
            }
        }


        public static bool IsCompatible(string filePath, string cresusFilePath)
        {
            var currentFileName = Path.GetFileName(filePath);
            var firstPartFileNameIndex = currentFileName.LastIndexOf('(');
            // The length is one less than the index of the last "(", which drops the single space
            // before it. For example, "Acme (…).ecx" gives "Acme". With no "(" the length is -2
            // and Substring throws ArgumentOutOfRangeException.
            var accountName = currentFileName.Substring(0, firstPartFileNameIndex - 1);
            var cresusFileWithoutExtension = Path.GetFileNameWithoutExtension(cresusFilePath);
            // Case sensitivity is judged from the file system of filePath, so names that differ
            // only in case match only where that file system ignores case.
            bool isCaseSensitive = PathComparer.IsFileSystemCaseSensitive(filePath, false);
            var comparer = StringComparison.OrdinalIgnoreCase;
            if (isCaseSensitive)
            {
                comparer = StringComparison.Ordinal;
            }
            if (accountName.Equals(cresusFileWithoutExtension, comparer))
            {
                return true;
            }
            return false;
        }

        public static EcxInfo ReadExchangeInfos(IFileSystem fileSystem, string filePath)
        {
            if (fileSystem is null)
            {
                throw new ArgumentNullException(nameof(fileSystem));
            }
            var linesReader = fileSystem.CreateReader(filePath).ReadLineByLine(Encoding.GetEncoding("iso-8859-1"), true);

            var lines = new System.Collections.Generic.List<string>();

            // The #SERIE or #ECC line is added before the loop stops, so only the header plus that
            // one line reaches ParseLines.
            foreach (var line in linesReader)
            {
                lines.Add(line);
                if (line.StartsWith("#SERIE"))
                {
                    break;
                }
                if (line.StartsWith("#ECC"))
                {
                    break;
                }
            }

            // Any exception from ParseLines yields null, for example when a #FILE line is missing
            // or a #UNIQUE value is not numeric.
            try
            {
                return ParseLines(lines);
            }
            catch (Exception)
            {
                return null;
            }
        }

        static EcxInfo ParseLines(System.Collections.Generic.IEnumerable<String> lines)
        {
            long exchangedLedgers = 0;
            int exchangedMessages = 0;
            int remainderIncluded = 0;

            long uniqueNumber = 0;
            
            string backup = "";
            string fileService = "";
            string exchangeContactInfo = "";
            DateRange outFileDateRange = default;
            // The flag stays true only when no #OUTFILE line exists; the date range then comes
            // from #EXCHANGE.
            bool updateFlag = true;
            // Takes the text after the first tab of the first #FILE line and splits it on ";". It
            // needs at least two parts, or indexing throws and the caller returns null.
            var file = lines.Where(l => l.StartsWith("#FILE")).FirstOrDefault().Split("\t")[1].Split(";");
            // Rebuilds the line in one layout: the trimmed first part in quotes, then "; " and the
            // trimmed second part.
            string cleanedFileLine = "#FILE\t\"" + file[0].Trim() + "\"; " + file[1].Trim();
            var outFileValue = lines.Where(l => l.StartsWith("#OUTFILE")).FirstOrDefault();
            if (outFileValue != null)
            {
                (outFileDateRange, fileService, remainderIncluded) =
                    LineParser.ParseOutFile(outFileValue);
                updateFlag = false;
            }

            var exhangeValue = lines.Where(l => l.StartsWith("#EXCHANGE")).FirstOrDefault();
            if (exhangeValue != null)
            {
                (exchangeContactInfo, exchangedLedgers, exchangedMessages, var exchangeDateRange) =
                    LineParser.ParseExchange(exhangeValue, updateFlag);
                if (updateFlag)
                {
                    outFileDateRange = exchangeDateRange;
                }
            }

            var uniqueNumberLine = lines.Where(l => l.StartsWith("#UNIQUE")).FirstOrDefault();
            if (uniqueNumberLine != null)
            {
                // Substring(7) skips the seven characters of "#UNIQUE". long.Parse accepts
                // surrounding whitespace, so "#UNIQUE\t42" gives 42.
                uniqueNumber = long.Parse(uniqueNumberLine.Substring(7));
            }

            var backupLine = lines.Where(l => l.StartsWith("#BACKUP")).FirstOrDefault();
            if (backupLine != null)
            {
                // The whole line is kept, tag included.
                backup = backupLine;
            }

            // The type is always ECX and the status Unknown, whatever the file's extension.
            return new EcxInfo(
                EcxType.ECX,
                fileService,
                exchangeContactInfo,
                outFileDateRange,
                cleanedFileLine,
                exchangedLedgers,
                exchangedMessages,
                FileStatus.Unknown,
                remainderIncluded,
                backup,
                uniqueNumber
                );
        }
    }
}
