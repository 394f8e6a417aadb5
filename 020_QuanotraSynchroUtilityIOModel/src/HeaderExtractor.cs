using Quanotra.Synchro.Utility.IO.Model.FileSystem;
using System;
using System.Threading.Tasks;

namespace Quanotra.Synchro.Utility.IO.Model
{
    /// <summary>
    /// The HeaderExtractor class looks for a specific header at the beginning of a stream
    /// and uses this header to select the correct output stream. By the time Write() returns,
    /// we will know exactly which output stream fits this header.
    ///
    /// Note that we do not validate the content of the header. This is done externally, and
    /// can use all the information available in order to take a proper decision.
    /// The idea is that if the source was compressed and encrypted, the destination needs
    /// to store this information, because we do not have access to the source at this moment.
    ///
    /// Once we know which output to use, we will just do a stream copy. We do not need to
    /// copy the header, because the whole point behind the header is to select the final
    /// output. The header is thus only temporary and should be removed before doing the
    /// stream copy.
    /// </summary>
    public sealed class HeaderExtractor : IOutputStream
    {
        /// <summary>
        /// Parsing moves strictly forward: first length byte, second length byte, header bytes,
        /// then pass-through.
        /// </summary>
        private enum State
        {
            Empty,
            Length,
            Header,
            Forward,
        }

        public HeaderExtractor(IOutputStream output)
        {
            if (output is null)
            {
                throw new ArgumentNullException(nameof(output));
            }

            // With no selector, every header picks the same output and the header bytes are simply
            // dropped.
            this.selector = (header) => output;
        }

        public HeaderExtractor(IOutputStream output, Func<string, IOutputStream, IOutputStream> selector)
        {
            if (output is null)
            {
                throw new ArgumentNullException(nameof(output));
            }

            // The header bytes are decoded as UTF-8 before being handed to the caller's selector
            // together with the default output.
            this.selector = (header) => selector(System.Text.Encoding.UTF8.GetString(header, 0, header.Length), output);
        }

        public string HeaderText
        {
            get
            {
                // Until the length prefix has been read the header is null, so an empty string is
                // returned here.
                if (this.header is not null)
                {
                    return System.Text.Encoding.UTF8.GetString(this.header, 0, this.header.Length);
                }

                return "";
            }
        }

        public Task FlushAndClose()
        {
            // The output is chosen only once the full header has been parsed; closing earlier has
            // no target.
            if (this.output is null)
            {
                throw new InvalidOperationException();
            }

            return this.output.FlushAndClose();
        }

        public async Task Write(byte[] buffer, int length)
        {
            if (buffer is null)
            {
                throw new ArgumentNullException(nameof(buffer));
            }

            int i = 0;
            // Header bytes can span several Write calls, so parsing resumes from the saved state
            // on each call.
            while ((this.state != State.Forward) && (i < length))
            {
                this.ConsumeByte(buffer[i++]);
            }

            // Forward the rest if there is at least one byte having to be forwarded.
            if (i < length)
            {
                // Reaching here means the state became Forward, so SelectOutput has run, but a
                // selector may still return null.
                if (this.output is null)
                {
                    throw new InvalidOperationException();
                }

                // When the header ended inside this buffer, only the tail after it is copied and
                // forwarded; for example length 10 with i 4 forwards 6 bytes.
                if (i > 0)
                {
                    var rest = new byte[length - i];
                    Array.Copy(buffer, i, rest, 0, rest.Length);
                    await this.output.Write(rest, rest.Length).ConfigureAwait(false);
                }
                else
                {
                    // When no header byte was consumed here, the buffer is passed on as is, with
                    // no copy.
                    await this.output.Write(buffer, length).ConfigureAwait(false);
                }
            }
        }

        private void ConsumeByte(byte value)
        {
            switch (this.state)
            {
                case State.Empty:
                    // The first byte is the high byte of a two-byte big-endian length.
                    this.headerLength = value;
                    this.state = State.Length;
                    break;

                case State.Length:
                    // Example: bytes 0x01 and 0x2C give a header length of 300.
                    this.headerLength = (this.headerLength << 8) | value;
                    this.header = new byte[this.headerLength];

                    // A zero length has no header bytes to wait for, so the output is selected at
                    // once with an empty header.
                    if (this.headerLength == 0)
                    {
                        this.state = State.Forward;
                        this.SelectOutput(this.header);
                    }
                    else
                    {
                        this.state = State.Header;
                    }
                    break;

                case State.Header:
                    this.header[this.offset++] = value;
                    // Selection happens on the last header byte, so the very next byte already
                    // goes to the chosen output.
                    if (this.headerLength == this.offset)
                    {
                        this.state = State.Forward;
                        this.SelectOutput(this.header);
                    }
                    break;
            }
        }

        private void SelectOutput(byte[] header)
        {
            this.output = this.selector(header);
        }

        private readonly Func<byte[], IOutputStream> selector;

        private IOutputStream output;
        private State state;
        private byte[] header;
        private int headerLength;
        private int offset;
    }
}
