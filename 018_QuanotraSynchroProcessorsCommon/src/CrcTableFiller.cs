/*
 * Builds the 256-entry lookup table for Crc32 once, inside the private constructor of a singleton
 * that the static field creates.
 */
namespace Quanotra.Synchro.Processors.Common
{
    public sealed class CrcTableFiller
    {
        private static uint[] table;
        /// <summary>
        /// Static field initialisation runs the constructor once for the type, which fills the
        /// static table before Instance can return it.
        /// </summary>
        private static readonly CrcTableFiller instance = new CrcTableFiller();

        public static CrcTableFiller Instance
        {
            get
            {
                return instance;
            }
        }

        public uint[] Table
        {
            get
            {
                return table;
            }
        }


        private CrcTableFiller()
        {
            FillTable();
        }

        private void FillTable()
        {
            uint polynomial = 0xEDB88320; // IEEE 802.3
            uint i, j;
            uint crc;

            table = new uint[256];

            for (i = 0; i < table.Length; i++)
            {
                crc = i;
                // Each byte value is shifted right eight times, XORing in the polynomial whenever
                // the bit shifted out is 1; e.g. i = 0 never has a bit set and gives entry 0.
                for (j = 8; j > 0; j--)
                {
                    if ((crc & 1) == 1)
                    {
                        crc = (crc >> 1) ^ polynomial;
                    }
                    else
                    {
                        crc >>= 1;
                    }
                }
                table[i] = crc;
            }
        }
    }
}
