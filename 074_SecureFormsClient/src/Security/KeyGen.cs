/*
 * Produces fresh random key material from the platform's cryptographic random number generator.
 */
using System.Security.Cryptography;
using System.Text;

namespace SecureFormsClient.Security
{
    public static class KeyGen
    {
        public static byte[] GenerateKey()
        {
            using (var rng = new RNGCryptoServiceProvider())
            {
                byte[] key = new byte[16];

                key = new byte[16];
                // Fills all 16 bytes (128 bits), so each call returns a new key.
                rng.GetBytes(key);
                return key;
            }
        }
    }
}
