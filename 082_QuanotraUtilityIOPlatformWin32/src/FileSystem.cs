using Quanotra.Utility.IO.Model.FileSystem;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Quanotra.Utility.IO.Platform.Win32
{
    /// <summary>
    /// Implementation of <see cref="IFileSystem"/> specific to a Microsoft Window
    /// platform.
    /// </summary>
    public class FileSystem : IFileSystem
    {
        #region Public Methods

        /// <summary>
        /// Creates a file reader for a file at a given path.
        /// </summary>
        /// <param name="path">The file path</param>
        /// <returns>The file reader</returns>
        public IFileReader CreateReader(string path)
        {
            return new FileReader(path);
        }

        /// <summary>
        /// Creates a file writer for a file at a given path.
        /// </summary>
        /// <param name="path">The file path</param>
        /// <returns>The file writer</returns>
        public IFileWriter CreateWriter(string path)
        {
            return new FileWriter(path);
        }

        /// <summary>
        /// Gets the meta information of a file.
        /// </summary>
        /// <param name="path">The path to the file</param>
        /// <returns>The meta information</returns>
        public FileMetaInfo GetFileMeta(string path)
        {
            var info = new FileInfo(path);

            var attributes = FileMetaAttributes.FromAttributes(info.Attributes);

            return new FileMetaInfo(
                info.Length,
                attributes,
                info.CreationTimeUtc,
                info.LastWriteTimeUtc);
        }

        /// <summary>
        /// Determines whether a file exists at a given path.
        /// </summary>
        /// <param name="path">The file path</param>
        /// <returns><c>true</c> if a file exists; otherwise, <c>false</c></returns>
        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Sets the meta information of a file.
        /// </summary>
        /// <param name="path">The path to the file</param>
        /// <param name="meta">The meta information</param>
        public void SetFileMeta(string path, FileMetaInfo meta)
        {
            // When the file is locked nothing is set, and the caller gets no signal.
            if (!FileAndDirectory.IsFileLocked(path))
            {
                File.SetCreationTimeUtc(path, meta.CreateDate);
                File.SetLastWriteTimeUtc(path, meta.UpdateTime);
                // Attributes go last, since a read-only file could otherwise block the date
                // updates above.
                File.SetAttributes(path, FileMetaAttributes.ToAttributes(meta.Attributes));
            }
        }

        #endregion

        public Task<string[]> GetDirectoryFiles(string path, string pattern, System.Threading.CancellationToken ct)
        {
            return Task.Run(() =>
            {
                if (!Directory.Exists(path))
                {
                    // A missing directory gives an empty array rather than an exception.
                    return new string[] { };
                }

                var array = Directory.GetFiles(path, pattern);
                return array;
            }, ct);
        }

        public IEnumerable<string> GetFiles(
            string path,
            string pattern = "*",
            SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            var actualPath = path;

            // GetAttributes throws if nothing exists at the path, so the Directory.Exists check
            // below does not cover that case.
            var attributes = File.GetAttributes(actualPath);
            if (!attributes.HasFlag(FileAttributes.Directory))
            {
                // When a file path is given, its parent directory is searched instead.
                actualPath = Path.GetDirectoryName(path);
            }

            if (Directory.Exists(actualPath))
            {
                if (!pattern.Equals("*"))
                {
                    var extension = Path.GetExtension(pattern);
                    var files = Directory.GetFiles(actualPath, pattern, searchOption);
                    // The system match on a short pattern also catches longer extensions (".htm"
                    // matches ".html"), so results are filtered to the exact extension, ignoring case
                    // and skipped for a wildcard extension. Names are returned in composed form (NFC).
                    var normalized = files.Where(f => MatchesExtension(f, extension)).Select(p => p.Normalize());
                    // Count runs the whole query, and returning it runs it again, so the directory
                    // is listed twice.
                    if (normalized.Count() != 0)
                    {
                        return normalized;
                    }

                    {
                        // When the pattern as given matches nothing, a second try is made with a
                        // compatibility-decomposed (FormKD) pattern for names stored in another
                        // Unicode form. The extension filter still uses the extension of the
                        // original pattern.
                        var normalizedPattern = pattern.Normalize(NormalizationForm.FormKD);
                        var files2 = Directory.GetFiles(actualPath, normalizedPattern, searchOption);
                        var normalized2 = files2.Where(f => MatchesExtension(f, extension))
                        .Select(p => p.Normalize());

                        return normalized2;
                    }
                }

                var allFiles = Directory.GetFiles(actualPath, pattern, searchOption)
                    .Select(p => p.Normalize());

                return allFiles;
            }

            return new List<string>();
        }

        public string GetFullPath(string path)
        {
            // NFC normalisation keeps full paths comparable with the names GetFiles returns.
            return Path.GetFullPath(path).Normalize();
        }

        private static bool MatchesExtension(string file, string extension)
        {
            if (extension.IndexOfAny(new[] { '*', '?' }) >= 0)
            {
                return true;
            }

            return string.Equals(Path.GetExtension(file), extension, StringComparison.OrdinalIgnoreCase);
        }
    }
}
