using Quanotra.Banking.Base.Utils;
using Quanotra.Banking.Business.Format;

namespace Quanotra.Banking.Business.Implementation.Format
{
    /// <summary>
    /// A class that represent a file with a format and a version
    /// </summary>
    internal class BusinessFile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessFile"/> class.
        /// </summary>
        /// <param name="file">Base on an IFile</param>
        /// <param name="format"></param>
        /// <param name="version">can be null</param>
        public BusinessFile(IFile file, FileFormats format, string version = "")
        {
            // Version defaults to an empty string when no version is given.
            this.File = file;
            this.Format = format;
            this.Version = version;
        }

        /// <summary>
        /// Gets the File
        /// </summary>
        public IFile File { get; }

        /// <summary>
        /// Gets the Format
        /// </summary>
        public FileFormats Format { get; }

        /// <summary>
        /// Gets the Version
        /// </summary>
        public string Version { get; }
    }
}
