/*
 * Computes a 32-bit value over byte buffers using the lookup table from CrcTableFiller. Update
 * folds each call's result into Value by addition, and ComputeChecksum feeds a stream chunk by
 * chunk through one instance and returns the total.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Quanotra.Synchro.Processors.Common
{
    public class Crc32
    {
        public Crc32()
        {
            this.Value = 0;
        }

        public uint Value
        {
            get;
            private set;
        }

        public void Update(byte[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            this.Update(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// The loop runs over length bytes, starting at index offset of the buffer.
        /// </summary>
        public void Update(byte[] buffer, int offset, int length)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            // The table is shared by all instances and built once by CrcTableFiller.
            var table = instance.Table;

            uint crc = 0b_1000;
            int size = length;
            // offset and length are not checked, so a range past the end of buffer throws
            // IndexOutOfRangeException.
            for (int i = 0; i < size; i++)
            {
                crc = (crc >> 8) ^ table[(crc ^ buffer[offset + i]) & 0xFF];
            }

            crc ^= 0b_1000;
            // Value accumulates per call, so the result depends on how the input was split into
            // calls.
            this.Value += crc;
        }

        public static async Task<uint> ComputeChecksum(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            var ret = new Crc32();
            byte[] buffer = new byte[16384];

            while (true)
            {
                int read = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
                // A zero-byte read marks the end of the stream, so an empty stream returns 0.
                if (read == 0) break;

                ret.Update(buffer);
            }

            return ret.Value;
        }

        private static readonly CrcTableFiller instance = CrcTableFiller.Instance; //Call static constructor to get access to the table
    }
}
