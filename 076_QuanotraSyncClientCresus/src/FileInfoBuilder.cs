/*
 * Builds the FileInfo record for a file on disk: Create checks the file exists, reads an exchange
 * code and index through GetCodeAndIndex for .ecf, .ecs and .ecb files, computes a CRC32 over the
 * content and fills the remaining fields with fixed values. GetCodeAndIndex can also be called
 * alone and yields zeros when the file carries no exchange header.
 */
using Alririo.Localization;
using Quanotra.Mandate.Model;
using Quanotra.Mandate.Model.Structure;
using Quanotra.Sync.Client.Environment;
using Quanotra.Sync.Common;
using Quanotra.Utility;
using NGettext;
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Quanotra.Sync.Client.Cresus
{
    public class FileInfoBuilder
    {
        /// <summary>
        /// Fetched on each access so the culture current in SyncConfiguration at that moment is
        /// used.
        /// </summary>
        private static ICatalog Catalog
        {
            get { return CatalogRepository.Default.GetCatalog<FileInfoBuilder>(SyncConfiguration.Current.Culture); }
        }

        /// <summary>
        /// Builds file metadata with a CRC32 and an exchange code/index, the latter only for .ecf,
        /// .ecs and .ecb files. The status starts as Excluded. Throws SyncException NoFile
        /// when the path is missing.
        /// </summary>
        public static async Task<Quanotra.Mandate.Model.Structure.FileInfo> Create(string path, System.Guid machineId)
        {
            if (File.Exists(path))
            {
                string itemName = Path.GetFileName(path);
                long code = 0;
                int index = 0;

                // Lower-cased first, so '.ECF' matches as well.
                string extensionPath = System.IO.Path.GetExtension(path).ToLowerInvariant();
                if (extensionPath.Equals(".ecf") || extensionPath.Equals(".ecs") || extensionPath.Equals(".ecb"))
                {
                    GetCodeAndIndex(path, out code, out index);
                }

                // FileShare.ReadWrite lets the checksum read a file that another process still has
                // open for writing.
                using (System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    uint crc = await Quanotra.Utility.Crc32.Crc32.ComputeChecksum(stream).ConfigureAwait(false);

                    return new Quanotra.Mandate.Model.Structure.FileInfo(
                        itemName,
                        crc,
                        machineId,
                        0,
                        null,
                        null,
                        code,
                        index,
                        FileStatus.Excluded,
                        0,
                        1,
                        null,
                        null);
                }
            }
            else
            {
                throw new Exception.SyncException(Catalog.GetString("File {0} not found", path), Exception.ErrorCode.NoFile);
            }
        }

        /// <summary>
        /// Uses the first line starting with '#EXCHANGE': fields split on ';' give the code from
        /// field 2, trimmed, and the index from the text after the first tab of field 0, so
        /// '#EXCHANGE\t7;x;1234' yields index 7 and code 1234. Without such a line both are 0; a
        /// malformed header throws.
        /// </summary>
        public static void GetCodeAndIndex(string path, out long code, out int index)
        {
            string[] lines = TextFile.ReadAllLines(path);
            foreach (var line in lines)
            {
                if (line.StartsWith("#EXCHANGE"))
                {
                    var splittedLine = line.Split(';');
                    code = long.Parse(splittedLine[2].Trim(), CultureInfo.InvariantCulture);
                    index = int.Parse(splittedLine[0].Split('\t')[1], CultureInfo.InvariantCulture);
                    return;
                }
            }

            code = 0;
            index = 0;
            return;
        }
    }
}
