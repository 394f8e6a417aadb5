using System.Threading.Tasks;

namespace Quanotra.Synchro.Utility.IO.Model.FileSystem
{
    /// <summary>
    /// The IOutputStream interface receives data through successive calls to
    /// the IOutputStream.Write() method and is completed by FlushAndClose().
    /// </summary>
    public interface IOutputStream
    {
        /// <summary>
        /// Only the first length bytes of the buffer are valid.
        /// </summary>
        Task Write(byte[] buffer, int length);

        /// <summary>
        /// Ends the stream; no more writes are expected after this call.
        /// </summary>
        Task FlushAndClose();
    }
}
