using System;
using System.Security.Cryptography;

namespace Quanotra.Ebics.Core.Helpers
{
    /// <summary>
    /// ImportParameters that accepts key parts whose leading zero bytes were dropped (as
    /// BouncyCastle's unsigned export does), by padding each part to the length .NET requires.
    /// </summary>
    public static class RsaExtensions
    {
        public static void ImportParametersEx(this RSA rsa, RSAParameters key)
        {
            int size = key.Modulus.Length;
            int half = (size + 1) / 2;
            key.D = Pad(key.D, size);
            key.P = Pad(key.P, half);
            key.Q = Pad(key.Q, half);
            key.DP = Pad(key.DP, half);
            key.DQ = Pad(key.DQ, half);
            key.InverseQ = Pad(key.InverseQ, half);
            rsa.ImportParameters(key);
        }

        private static byte[] Pad(byte[] value, int length)
        {
            if (value == null || value.Length >= length)
            {
                return value;
            }
            var padded = new byte[length];
            Buffer.BlockCopy(value, 0, padded, length - value.Length, value.Length);
            return padded;
        }
    }
}
