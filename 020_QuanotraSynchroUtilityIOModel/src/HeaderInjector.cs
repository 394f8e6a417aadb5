/*
 * Prefixes the data sent to an IOutputStream with a header made of two big-endian length bytes
 * followed by the header bytes. The header is written lazily, just before the first Write or at
 * FlushAndClose, so a stream with no data still carries it.
 */
using Quanotra.Synchro.Utility.IO.Model.FileSystem;
using System;
using System.Threading.Tasks;

namespace Quanotra.Synchro.Utility.IO.Model
{
    public class HeaderInjector : IOutputStream
    {
        public HeaderInjector(IOutputStream output, string header)
            : this(output, System.Text.Encoding.UTF8.GetBytes(header))
        {
        }

        public HeaderInjector(IOutputStream output, byte[] header)
        {
            if (header == null)
            {
                throw new ArgumentNullException(nameof(header));
            }

            // The length must fit the two-byte prefix; capping at short.MaxValue (32767) keeps the
            // high byte below 0x80.
            if (header.Length > short.MaxValue)
            {
                throw new ArgumentException("Header is too large.");
            }

            this.output = output;
            this.header = header;
        }

        public async Task FlushAndClose()
        {
            await this.InjectHeader().ConfigureAwait(false);
            await this.output.FlushAndClose().ConfigureAwait(false);
        }

        public async Task Write(byte[] buffer, int length)
        {
            await this.InjectHeader().ConfigureAwait(false);
            await this.output.Write(buffer, length).ConfigureAwait(false);
        }

        private async Task InjectHeader()
        {
            if (this.header != null)
            {
                int headerLength = this.header.Length;
                // Big-endian split: a 300-byte header gives 0x01 then 0x2C.
                byte[] data = new byte[]
                {
                    (byte) (headerLength >> 8),
                    (byte)  headerLength      ,
                };

                await this.output.Write(data, 2).ConfigureAwait(false);
                await this.output.Write(this.header, this.header.Length).ConfigureAwait(false);

                // Clearing the field makes later calls skip the injection, so the header appears
                // only once.
                this.header = null;
            }
        }

        private readonly IOutputStream output;

        private byte[] header;
    }
}
