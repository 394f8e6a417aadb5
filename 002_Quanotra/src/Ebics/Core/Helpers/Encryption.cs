using System.Security.Cryptography;

namespace Quanotra.Ebics.Core.Helpers
{
    /// <summary>
    /// EBICS order data encryption: AES-128 in CBC mode with a zero IV and ISO 10126 padding.
    /// </summary>
    public static class Encryption
    {
        public static byte[] Encrypt(byte[] data, byte[] key)
        {
            using (var aes = Create(key))
            {
                return aes.EncryptCbc(data, new byte[16], PaddingMode.ISO10126);
            }
        }

        public static byte[] Decrypt(byte[] data, byte[] key)
        {
            using (var aes = Create(key))
            {
                return aes.DecryptCbc(data, new byte[16], PaddingMode.ISO10126);
            }
        }

        private static Aes Create(byte[] key)
        {
            var aes = Aes.Create();
            aes.Key = key;
            return aes;
        }
    }
}
