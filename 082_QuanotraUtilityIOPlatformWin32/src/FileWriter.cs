/*
 * Writes a file through a stream opened when the writer is built, and that stream stays open until
 * Close. Callers pass chunks to Write and then call Close exactly once, since Close disposes the
 * stream.
 */
using Quanotra.Utility.IO.Model.FileSystem;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Utility.IO.Platform.Win32
{
    /// <summary>
    /// Implementation of <see cref="IFileWriter"/> specific to Microsoft Windows.
    /// </summary>
    public class FileWriter : IFileWriter, IOutputStream
    {
        #region Private Fields

        private readonly string path;
        private readonly FileStream file;

        #endregion

        #region Public Constructors

        public FileWriter(string path)
        {
            var directory = Path.GetDirectoryName(path);
            // A bare file name has an empty directory part, so nothing is created and the file
            // goes in the current directory.
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            this.path = path;
            // File.OpenWrite does not truncate, so any old bytes beyond the new content would
            // otherwise remain.
            if (File.Exists(this.path))
            {
                TextFile.Delete(this.path);
            }

            this.file = File.OpenWrite(this.path);
        }

        #endregion

        #region Public Methods

        /// <inheritdoc/>
        public async Task Close(CancellationToken ct)
        {
            await this.file
                .FlushAsync(ct)
                .ConfigureAwait(false);

            // The stream is disposed only after the flush succeeds; if the flush fails or is
            // cancelled, the file stays open.
            this.file.Dispose();
        }

        /// <inheritdoc/>
        public async Task Write(byte[] buffer, int length, CancellationToken ct)
        {
            // Only the first length bytes of buffer are written, so a reused buffer can be passed
            // with a short final count.
            await this.file
                .WriteAsync(buffer, 0, length, ct)
                .ConfigureAwait(false);
        }

        #endregion
    }
}
