using System;

namespace Quanotra.Ebics.Core.Helpers
{
    /// <summary>
    /// Hexadecimal text of byte arrays, as used for key digests and nonces.
    /// </summary>
    public static class Hex
    {
        public static char[] EncodeHex(byte[] data, bool toLowerCase)
        {
            return EncodeHexString(data, toLowerCase).ToCharArray();
        }

        public static string EncodeHexString(byte[] data, bool toLowerCase)
        {
            string hex = Convert.ToHexString(data);
            return toLowerCase ? hex.ToLowerInvariant() : hex;
        }

        public static byte[] DecodeHex(char[] data)
        {
            return Convert.FromHexString(new string(data));
        }
    }
}
