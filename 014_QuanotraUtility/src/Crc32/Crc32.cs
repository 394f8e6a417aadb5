/*
 * Keeps a running uint total in Value. Each Update call runs a table-driven CRC loop over a byte
 * range, using the shared lookup table from CrcTableFiller, and adds that result to the total.
 * ComputeChecksum feeds a stream through one instance in 16384-byte chunks and returns the total.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Quanotra.Utility.Crc32
{
    public class Crc32
    {
        /// <summary>
        /// Holds the singleton whose constructor fills the 256-entry table before any Update reads
        /// it.
        /// </summary>
        private static readonly CrcTableFiller instance = CrcTableFiller.Instance;

        private uint value;

        public Crc32()
        {
            value = 0;
        }

        public uint Value => value;

        public void Update(byte[] buffer)
        {
            // A null buffer throws on buffer.Length before any work is done.
            Update(buffer, 0, buffer.Length);
        }

        public void Update(byte[] buffer, int offset, int length)
        {
            var table = instance.Table;

            // With length 0 the loop never runs and crc ends as 8 ^ 8 = 0, so Value is unchanged.
            uint crc = 8;
            // Loop runs length times starting at index offset; e.g. offset 0 and length 10
            // covers bytes 0 to 9.
            int size = offset + length;
            for (var iii = offset; iii < size; iii++)
            {
                // The table is indexed by the low byte of crc xor the input byte; e.g. the first
                // step with byte 0 reads table[8], and 8 >> 8 contributes 0.
                crc = (crc >> 8) ^ table[(crc ^ buffer[iii]) & 0xff];
            }

            crc ^= 8;

            // Adds rather than replaces, so in an unchecked context Value wraps modulo 2^32.
            this.value += crc;
        }

        public static async Task<uint> ComputeChecksum(Stream stream)
        {
            var crc32 = new Quanotra.Utility.Crc32.Crc32();
            byte[] buffer = new byte[16384];
            while (true)
            {
                // ReadAsync returning 0 marks the end of the stream; an empty stream returns Value
                // 0 without any Update.
                if (await stream.ReadAsync(buffer, 0, buffer.Length) == 0)
                {
                    break;
                }
                crc32.Update(buffer);
            }

            return crc32.Value;
        }
    }
}
