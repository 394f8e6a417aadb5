/*
 * Reads exchange files back into EcxInfo records, the counterpart of the generators. EcfReader
 * reads .ecf files through CommonReader, and EccReader reads .ecc files. A missing file gives an
 * empty list, and any exception while parsing also gives an empty list rather than a partial one.
 * Files are read as ISO-8859-1, the encoding the generators write.
 */
namespace Quanotra.Synchro.Exchange
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Quanotra.Synchro.Utility.IO.Model.FileSystem;
    using Quanotra.Synchro.Exchange.Common;
    using Quanotra.Synchro.Model;
    using Obretec.Synchro.Model;

    internal class CommonReader
    {
        public static async System.Threading.Tasks.Task<IEnumerable<EcxInfo>> Read(
            string cresusPath,
            Utility.IO.Model.FileSystem.IFileSystem fileSystem,
            string exchangeExtension)
        {
            var exchangePath = Path.ChangeExtension(cresusPath, exchangeExtension);

            if (!File.Exists(exchangePath))
            {
                return new List<EcxInfo>();
            }

            var reader = fileSystem.CreateReader(exchangePath);
            var lines = await reader.ReadLines(System.Text.Encoding.GetEncoding("iso-8859-1"), true).ConfigureAwait(false);

            try
            {
                return ParseLines(lines);
            }
            catch (System.Exception)
            {
                return new List<EcxInfo>();
            }
        }

        /// <summary>
        /// Builds one Salx record for each #EXCHANGE line before #END. Range, path and lock value
        /// come from the #OUTFILE line immediately after it; without that line they stay default,
        /// empty and 0. The first #BACKUP line, a #FILE line rebuilt from the first two ';' fields,
        /// and the #UNIQUE number are shared by all records. A missing #FILE or #UNIQUE line makes
        /// this throw, which Read turns into an empty list.
        /// </summary>
        private static IEnumerable<EcxInfo> ParseLines(IEnumerable<string> lines)
        {
            var listLines = lines.ToArray();
            var list = new List<EcxInfo>();

            var backup = lines.Where(line => line.StartsWith("#BACKUP")).FirstOrDefault();
            var fileLine = lines.Where(line => line.StartsWith("#FILE")).FirstOrDefault().Split("\t")[1].Split(";");
            var logiciel = "#FILE\t\"" + fileLine[0].Trim() + "\"; " + fileLine[1].Trim();
            // Substring(7) drops the "#UNIQUE" tag, and long.Parse accepts the remaining leading
            // tab as white space.
            long unique = long.Parse(lines.Where(line => line.StartsWith("#UNIQUE")).FirstOrDefault()?.Substring(7));

            for (int i = 0; i < listLines.Length; i++)
            {
                if (listLines[i].StartsWith("#EXCHANGE"))
                {
                    var (name, code, index, range) = LineParser.ParseExchange(listLines[i], false);
                    (DateRange fileRange, string path, int lockValue) = (default(DateRange), string.Empty, 0);
                    if (i + 1 < listLines.Length && listLines[i + 1].StartsWith("#OUTFILE"))
                    {
                        (fileRange, path, lockValue) = LineParser.ParseOutFile(listLines[i + 1]);
                    }

                    var ecxInfo = new EcxInfo(EcxType.Salx, path, name, fileRange, logiciel, code, index, FileStatus.Unknown, lockValue, backup, unique);
                    list.Add(ecxInfo);
                    continue;
                }

                if (listLines[i].StartsWith("#END"))
                {
                    break;
                }
            }

            return list;
        }
    }

    public class EccReader : IReader
    {
        private readonly string crePath;
        private readonly IFileSystem fileSystem;

        public EccReader(string crePath, IFileSystem fileSystem)
        {
            this.crePath = crePath;
            this.fileSystem = fileSystem;
        }

        public async System.Threading.Tasks.Task<IEnumerable<EcxInfo>> Read()
        {
            var eccPath = Path.ChangeExtension(this.crePath, ".ecc");

            if (!File.Exists(eccPath))
            {
                return new List<EcxInfo>();
            }

            var reader = this.fileSystem.CreateReader(eccPath);
            var lines = await reader.ReadLines(System.Text.Encoding.GetEncoding("iso-8859-1"), true).ConfigureAwait(false);

            try
            {
                return this.ParseLines(lines);
            }
            catch (System.Exception)
            {
                return new List<EcxInfo>();
            }
        }

        /// <summary>
        /// Each line starting with #ECF, #ECS, #ECB or #ECX becomes a record of the matching type.
        /// Salx serves as the "no tag" marker, so all other lines are skipped, and parsing stops at
        /// #END.
        /// </summary>
        private IEnumerable<EcxInfo> ParseLines(IEnumerable<string> lines)
        {
            var listLines = lines.ToArray();
            var list = new List<EcxInfo>();
            for (int i = 0; i < listLines.Length; i++)
            {
                EcxType type = EcxType.Salx;
                if (listLines[i].StartsWith("#ECF"))
                {
                    type = EcxType.Lfax;
                }
                else if (listLines[i].StartsWith("#ECS"))
                {
                    type = EcxType.Facx;
                }
                else if (listLines[i].StartsWith("#ECB"))
                {
                    type = EcxType.Bvrx;
                }
                else if (listLines[i].StartsWith("#ECX"))
                {
                    type = EcxType.Saxx;
                }

                if (type != EcxType.Salx)
                {
                    // The line after a tag is kept as the backup when it starts with #BACKUP, or
                    // as the file line when it starts with #FILE. Otherwise the backup is empty
                    // and the file line null. Name, lock value and unique number are not stored in
                    // .ecc and are set to empty or 0.
                    string nextLine = string.Empty;
                    if (i + 1 < listLines.Length && listLines[i + 1].StartsWith("#BACKUP"))
                    {
                        nextLine = listLines[i + 1];
                    }

                    string? fileLine = null;
                    if (i + 1 < listLines.Length && listLines[i + 1].StartsWith("#FILE"))
                    {
                        fileLine = listLines[i + 1];
                    }

                    var (path, number, range, index, status) = LineParser.ParseInfo(listLines[i]);
                    var ecxInfo = new EcxInfo(type, path, string.Empty, range, fileLine, number, index, status, 0, nextLine, 0);
                    list.Add(ecxInfo);
                }

                if (listLines[i].StartsWith("#END"))
                {
                    break;
                }
            }

            return list;
        }
    }

    public class EcfReader : IReader
    {
        private readonly string facPath;
        private readonly IFileSystem fileSystem;

        public EcfReader(string facPath, IFileSystem fileSystem)
        {
            this.facPath = facPath;
            this.fileSystem = fileSystem;
        }

        public async System.Threading.Tasks.Task<IEnumerable<EcxInfo>> Read()
        {
            return await CommonReader.Read(this.facPath, this.fileSystem, ".ecf").ConfigureAwait(false);
        }
    }
}
