using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace Quanotra.Synchro.Utility.IO.Model.FileSystem
{
    /// <summary>
    /// The <c>IFileReader</c> interface defines the basic services available to an object
    /// which can read a file.
    /// </summary>
    public interface IFileReader
    {
        /// <summary>
        /// Copies all data to the specified output.
        /// </summary>
        /// <param name="output">The output.</param>
        /// <returns>The task</returns>
        Task CopyTo(IOutputStream output);

        /// <summary>
        /// Reads the file and returns its content as a string.
        /// </summary>
        /// <param name="encoding">The encoding used for the text interpretation. UTF-8 is assumed if null or not specified.</param>
        /// <returns>The file content, as a string</returns>
        Task<string> ReadFile(Encoding? encoding = null);

        /// <summary>
        /// Reads the file line by line asynchronously.
        /// </summary>
        /// <param name="encoding">The encoding used for the text interpretation.  UTF-8 is assumed if null or not specified.</param>
        /// <param name="replace">if set to <c>true</c> any missing characters are replaced by the &quot;?&quot; symbol</param>
        /// <returns>The file content as a sequence of lines</returns>
        Task<IEnumerable<string>> ReadLines(Encoding? encoding = null, bool replace = true);

        /// <summary>
        /// Reads the file line by line.
        /// </summary>
        /// <param name="encoding">The encoding used for the text interpretation. UTF-8 is assumed if null or not specified.</param>
        /// <param name="replace">if set to <c>true</c> any missing characters are replaced by the &quot;?&quot; symbol</param>
        /// <returns>The file content as a sequence of lines</returns>
        IEnumerable<string> ReadLineByLine(Encoding? encoding = null, bool replace = true);

        /// <summary>
        /// Reads the file content.
        /// </summary>
        /// <returns>The file content, as a byte array</returns>
        Task<byte[]> ReadFileData();
    }
}
