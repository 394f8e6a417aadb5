/*
 * Declares a modulo-10 checksum computed over a number given as a string.
 */
namespace Quanotra.Banking.Business.Utils
{
    public interface IChecksumUtils
    {
        public int ChecksumModulo10(string number);
    }
}
