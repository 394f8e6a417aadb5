/*
 * Reads an accounting file's identifier or date range by dispatching on its extension to
 * IdExtractor or RangeExtractor.
 */
using Quanotra.Synchro.Model;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;
using Obretec.Synchro.Model;

using System;
using System.IO;
using System.Threading.Tasks;

namespace Quanotra.Synchro.Processors.Common
{
    public static class CresusFileReader
    {
        public async static Task<Guid> GetFileGuid(string cresusFilePath, IFileSystem fileSystem)
        {
            // Guid.Parse throws FormatException when the extracted id is not in GUID format.
            return Guid.Parse(await GetId(cresusFilePath, fileSystem).ConfigureAwait(false));
        }

        public async static Task<string> GetId(string cresusFilePath, IFileSystem fileSystem)
        {
            // Path.GetExtension keeps the leading dot, and the switch compares case-sensitively,
            // so "book.CRE" falls to the default branch and throws.
            switch (Path.GetExtension(cresusFilePath))
            {
                case ".fac":
                    return IdExtractor.Facturation(cresusFilePath);
                case ".salx":
                    return await IdExtractor.Salaire(cresusFilePath, fileSystem).ConfigureAwait(false);
                case ".cre":
                case ".nmc":
                    return await IdExtractor.Compta(cresusFilePath, fileSystem).ConfigureAwait(false);
                case ".crb":
                case ".crx":
                    return await IdExtractor.Bacchus(cresusFilePath, fileSystem).ConfigureAwait(false);
                default:
                    // Any other extension, including none, throws a plain Exception naming the
                    // path.
                    throw new System.Exception("Can't read id from " + cresusFilePath);
            }
        }

        public async static Task<DateRange> GetRange(string cresusFilePath, IFileSystem fileSystem)
        {
            switch (Path.GetExtension(cresusFilePath))
            {
                case ".fac":
                    // Facturation and Bacchus ranges are obtained without reading the file, so the
                    // path only selects the extractor.
                    return RangeExtractor.Facturation();
                case ".salx":
                    return await RangeExtractor.Salaire(cresusFilePath, fileSystem).ConfigureAwait(false);
                case ".cre":
                case ".nmc":
                    return RangeExtractor.Compta(cresusFilePath, fileSystem);
                case ".crb":
                case ".crx":
                    return RangeExtractor.Bacchus();
                default:
                    throw new System.Exception("Can't read date range from " + cresusFilePath);
            }
        }
    }
}
