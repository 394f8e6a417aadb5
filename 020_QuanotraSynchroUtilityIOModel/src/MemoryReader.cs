/*
 * Replays a byte array into an IOutputStream in 16 KiB chunks, then closes the target and disposes
 * its own stream.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Quanotra.Synchro.Utility.IO.Model.FileSystem;

namespace Quanotra.Synchro.Utility.IO.Model
{
    public class MemoryReader
    {
        public MemoryReader(byte[] itemData)
        {
            this.stream = new MemoryStream(itemData);
        }

        public async Task CopyTo(IOutputStream output)
        {
            if (output is null)
            {
                throw new ArgumentNullException(nameof(output));
            }

            // The same buffer is reused for every Write, so a target must consume the bytes before
            // its Write task finishes rather than keep the array.
            var buffer = new byte[0x4000];

            while (true)
            {
                int nbytes = await this.stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false);

                if (nbytes == 0)
                {
                    break;
                }

                await output.Write(buffer, nbytes).ConfigureAwait(false);
            }

            await output.FlushAndClose().ConfigureAwait(false);
            // The stream is disposed here, so an instance supports only one CopyTo.
            this.stream.Dispose();
        }

        private readonly MemoryStream stream;
    }
}
