using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace Quanotra.Synchro.Utility.IO.Model.FileSystem
{
    /// <summary>
    /// The <c>IFileWriter</c> interface defines the basic services available to an object
    /// which can write files.
    ///
    /// In order to make caching easy with this interface, we will do all we can to NOT
    /// write directly into the destination file. Instead, all data should go first into
    /// one or more temporary files. On Flush(), we can execute the rename operation in
    /// order to commit the temporary files.
    ///
    /// This architecture also simplifies the synchronization, especially when the different
    /// file systems are not capable of the same locking rules.
    /// </summary>
    public interface IFileWriter : IOutputStream
    {
        /// <summary>
        /// Part of the file writer contract alongside the stream writes.
        /// </summary>
        Task Truncate();

        /// <summary>
        /// moveOnRelease is passed on to the writer that commits the temporary data into the final
        /// file.
        /// </summary>
        Task WriteFile(string body, bool moveOnRelease, Encoding? encoding = null);

        Task WriteLines(IEnumerable<string> body, bool moveOnRelease, Encoding? encoding = null);
    }
}
