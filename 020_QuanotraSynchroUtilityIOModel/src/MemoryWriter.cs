/*
 * Collects everything written into an in-memory buffer for later retrieval with ReadToEnd.
 */
using Quanotra.Synchro.Utility.IO.Model.FileSystem;
using System.IO;
using System.Threading.Tasks;

namespace Quanotra.Synchro.Utility.IO.Model
{
    public class MemoryWriter : IOutputStream
    {
        public MemoryWriter()
        {
            this.stream = new MemoryStream();
        }

        public Task FlushAndClose()
        {
            this.stream.Flush();
            this.stream.Close();

            this.stream.Dispose();

            return Task.CompletedTask;
        }

        public Task Write(byte[] buffer, int length)
        {
            this.stream.Write(buffer, 0, length);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Works after FlushAndClose too, since MemoryStream.ToArray still returns the content of a
        /// closed stream; the expected order is Write calls, FlushAndClose, then ReadToEnd.
        /// </summary>
        public byte[] ReadToEnd()
        {
            return this.stream.ToArray();
        }

        private readonly MemoryStream stream;
    }
}
