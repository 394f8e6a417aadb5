using Quanotra.Utility.IO.Model.FileSystem;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Utility.IO.Platform.Win32
{
    /// <summary>
    /// Implementation of <see cref="IFileReader"/> specific to Microsoft Windows.
    /// </summary>
    internal class FileReader : IFileReader
    {
        #region Private Fields

        private readonly string path;
        private readonly FileStream file;

        #endregion

        #region Public Constructors

        /// <summary>
        /// The file is opened as soon as the reader is built and stays open until CopyTo ends,
        /// whether it completes, fails or is cancelled.
        /// </summary>
        public FileReader(string path)
        {
            this.path = path;
            this.file = File.OpenRead(this.path);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies the content of this file to another output stream in an
        /// asynchronous way.
        /// </summary>
        /// <param name="output">The output stream</param>
        /// <param name="ct">The cancellation token</param>
        /// <returns>An asynchronous task</returns>
        public async Task CopyTo(IOutputStream output, CancellationToken ct)
        {
            // A 16 KiB buffer is reused for each chunk; only the first n bytes of it are valid on
            // each pass.
            var buffer = new byte[16 * 1024];
            using var file = this.file;

            while (true)
            {
                var n = await this.file
                    .ReadAsync(buffer, 0, buffer.Length, ct)
                    .ConfigureAwait(false);

                // A read of zero bytes means end of file.
                if (n == 0)
                {
                    break;
                }

                await output.Write(buffer, n, ct).ConfigureAwait(false);
            }

            // Closing the output flushes and disposes the writer, so the target is complete before
            // this file is released.
            await output.Close(ct).ConfigureAwait(false);
        }

        #endregion
    }
}
