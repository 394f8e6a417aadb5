/*
 * Builds the 256-entry lookup table that Crc32.Update indexes, once per process, and hands it out
 * through a singleton.
 */
namespace Quanotra.Utility.Crc32
{
    public sealed class CrcTableFiller
    {
        private static readonly CrcTableFiller instance = new CrcTableFiller();
        /// <summary>
        /// Although static, it is assigned in the private constructor, which the static instance
        /// initializer runs once.
        /// </summary>
        private static uint[] table;

        public static CrcTableFiller Instance { get { return instance; } }

        /// <summary>
        /// Callers get the array itself, so writing into it changes every later checksum.
        /// </summary>
        public uint[] Table => table;

        private CrcTableFiller()
        {
            FillTable();
        }

        private void FillTable()
        {
            // This is the reflected CRC-32 polynomial. Entry n is n shifted right 8 times, xoring
            // in the polynomial whenever the dropped bit is 1; e.g. table[0] stays 0.
            const uint polynomial = 0xEDB88320;
            table = new uint[256];
            for (uint counter = 0; counter < table.Length; ++counter)
            {
                uint currentIteration = counter;
                for (int iii = 8; iii > 0; --iii)
                {
                    if ((currentIteration & 1) == 1)
                    {
                        currentIteration = (currentIteration >> 1) ^ polynomial;
                    }
                    else
                    {
                        currentIteration >>= 1;
                    }
                }
                table[counter] = currentIteration;
            }
        }
    }
}
