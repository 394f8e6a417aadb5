/*
 * Writes text or bytes to files resolved from the caller's path and user config. Text is written
 * as UTF-8, either appended or replacing the file. Overwrites that fail get one more attempt
 * through the FileErrorExtensions recoveries, and any remaining failure is wrapped in
 * FileOperationException.
 */
namespace Quanotra.Banking.Storage.Implementation.File
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using Quanotra.Banking.Base.Config;
    using Quanotra.Banking.Base.Extensions;
    using Quanotra.Banking.Storage.Exceptions;
    using Quanotra.Banking.Storage.File;

    internal class FileWriter : IFileWriter
    {
        public void Write(IUserConfig config, string path, IEnumerable<string> lines, bool append = false)
        {
            // Lines are joined with Environment.NewLine and no trailing newline. An empty sequence
            // writes an empty string.
            this.Write(config, path, string.Join(Environment.NewLine, lines), append);
        }

        public void Write(IUserConfig config, string path, string content, bool append = false)
        {
            string absPath = SystemPaths.GetRealPath(config, path);

            try
            {
                if (append)
                {
                    // Appending has no recovery step; any failure goes straight to the wrapping
                    // catch.
                    System.IO.File.AppendAllText(absPath, content, Encoding.UTF8);
                }
                else
                {
                    try
                    {
                        System.IO.File.WriteAllText(absPath, content, Encoding.UTF8);
                    }
                    catch (Exception ex)
                    {
                        // Failures when replacing existing or flagged files are retried once with
                        // the same content.
                        ex.TryHandleFileWriteException(absPath, () => { System.IO.File.WriteAllText(absPath, content, Encoding.UTF8); });
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FileOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot write in the file located at {0}", absPath), ex);
            }
        }

        public void Write(IUserConfig config, string path, byte[] content)
        {
            string absPath = SystemPaths.GetRealPath(config, path);

            try
            {
                try
                {
                    // WriteAllBytes creates the file or replaces its whole content.
                    System.IO.File.WriteAllBytes(absPath, content);
                }
                catch (Exception ex)
                {
                    ex.TryHandleFileWriteException(absPath, () => { System.IO.File.WriteAllBytes(absPath, content); });
                }
            }
            catch (Exception ex)
            {
                throw new FileOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot write in the file located at {0}", absPath), ex);
            }
        }
    }
}
