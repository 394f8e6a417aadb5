/*
 * Reads files and embedded or installed resources for the storage layer. Path-based reads resolve
 * the path through SystemPaths with the user config and check for existence through the registered
 * IFileSystem before touching the disk. Any read failure is wrapped in FileOperationException with
 * the resolved path.
 */
namespace Quanotra.Banking.Storage.Implementation.File
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using Quanotra.Banking.Base;
    using Quanotra.Banking.Base.Config;
    using Quanotra.Banking.Base.Extensions;
    using Quanotra.Banking.Storage.Exceptions;
    using Quanotra.Banking.Storage.File;

    internal class FileReader : IFileReader
    {
        public string Read(IUserConfig config, string path)
        {
            // Lines are rejoined with Environment.NewLine, so line endings are normalized and a
            // trailing newline in the file is not kept.
            return string.Join(Environment.NewLine, this.ReadLines(config, path));
        }

        public string[] ReadLines(IUserConfig config, string path)
        {
            // Called outside the try, so a missing file raises its own "Cannot find" exception
            // instead of a wrapped "Cannot read" one.
            string absPath = this.GetRealPath(config, path);

            try
            {
                return System.IO.File.ReadAllLines(absPath, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                throw new FileOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot read the file located at {0}", absPath), ex);
            }
        }

        public byte[] ReadBytes(IUserConfig config, string path)
        {
            string absPath = this.GetRealPath(config, path);

            try
            {
                return System.IO.File.ReadAllBytes(absPath);
            }
            catch (Exception ex)
            {
                throw new FileOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot read the file located at {0}", absPath), ex);
            }
        }

        /// <summary>
        /// Returns the 16-byte MD5 hash of the file content. Errors while opening the file are not
        /// wrapped.
        /// </summary>
        public byte[] GetFileChecksum(IUserConfig config, string path)
        {
            string absPath = this.GetRealPath(config, path);

            using (var md5 = MD5.Create())
            {
                using (var stream = System.IO.File.OpenRead(absPath))
                {
                    return md5.ComputeHash(stream);
                }
            }
        }

        public string GetTextResource(string resourcePath, Encoding encoding = null)
        {
            byte[] bytes = this.GetRawResource(resourcePath);

            if (encoding == null)
            {
                // A null encoding means UTF-8.
                return bytes.ToUTF8String();
            }
            else
            {
                return bytes.ToEncodedString(encoding);
            }
        }

        public byte[] GetRawResource(string resourcePath)
        {
            try
            {
                return this.GetRawResourceContent(resourcePath);
            }
            catch (Exception)
            {
                // If the resource content cannot be obtained, the same relative path is read from
                // the "Resources" folder under the program folder, with a null config.
                return this.ReadBytes(null, SystemPaths.CombinePath(SystemPaths.GetProgramFolderPath(), "Resources", resourcePath));
            }
        }

        private string GetRealPath(IUserConfig config, string path)
        {
            string absPath = SystemPaths.GetRealPath(config, path);

            // The existence check receives the caller's original path and config, while the
            // message shows the resolved absolute path.
            if (!(InterfaceProvider.Provide<IFileSystem>()).FileExists(config, path))
            {
                throw new FileOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot find file located at {0}", absPath), null);
            }

            return absPath;
        }
    }
}
