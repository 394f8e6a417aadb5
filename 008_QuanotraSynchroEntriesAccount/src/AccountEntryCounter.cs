/*
 * Decides whether an entries file holds any entries by reading it line by line as ISO-8859-1 and
 * choosing a test from its extension. Files ending in .ecb or .ecx count as having entries as soon
 * as a non-blank line is not one of the listed header tags. Any other file counts only when a line
 * starts with #SERIE or #ECC.
 */
using System;
using System.IO;
using System.Text;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;

namespace Quanotra.Synchro.EntriesAccount
{
    public class AccountEntryCounter
    {
        readonly String FilePath;
        readonly int Version;

        public AccountEntryCounter(String filePath, int version)
        {
            this.FilePath = filePath;
            this.Version = version;
        }

        public bool HasEntries(IFileSystem fileSystem)
        {
            if (fileSystem is null)
            {
                throw new ArgumentNullException(nameof(fileSystem));
            }
            var linesReader = fileSystem.CreateReader(FilePath).ReadLineByLine(Encoding.GetEncoding("iso-8859-1"), true);
            // Path.GetExtension keeps the dot, and == compares ordinally, so a file ending in
            // ".ECX" takes the EvaluateLines branch instead.
            if (Path.GetExtension(FilePath) == ".ecb" || Path.GetExtension(FilePath) == ".ecx")
            {
                return EvaluateLinesBacchus(linesReader);
            }
            else
            {
                return EvaluateLines(linesReader);
            }
        }

        private bool EvaluateLines(System.Collections.Generic.IEnumerable<String> linesReader)
        {
            bool result = false;
            // Stops at the first match, so only as much of the file is read as needed; an empty
            // file gives false.
            foreach (var line in linesReader)
            {
                if (line.StartsWith("#SERIE") || line.StartsWith("#ECC"))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        private bool EvaluateLinesBacchus(System.Collections.Generic.IEnumerable<String> linesReader)
        {
            bool result = false;
            foreach (var line in linesReader)
            {
                // A line counts as an entry only if it is non-blank and starts with none of these
                // tags. For example, "#FILE..." and a whitespace-only line are skipped, while a
                // line such as "1\t..." returns true.
                if (!line.StartsWith("#FSC") &&
                    !line.StartsWith("#NEXT") &&
                    !line.StartsWith("#VALID") &&
                    !line.StartsWith("#FILE") &&
                    !line.StartsWith("#EXCHANGE") &&
                    !line.StartsWith("#OUTFILE") &&
                    !line.StartsWith("#UNIQUE") &&
                    !line.StartsWith("#SERIE") &&
                    !line.StartsWith("#ECC") &&
                    !line.StartsWith("#BACKUP") &&
                    !line.StartsWith("#END") &&
                    !String.IsNullOrWhiteSpace(line))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
    }
}
