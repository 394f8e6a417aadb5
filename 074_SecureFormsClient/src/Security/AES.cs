using System.Security.Cryptography;
using System.Text;

namespace SecureFormsClient.Security
{
    /// <summary>
    /// AES in CBC mode with PKCS7 padding over UTF-8 text; the key size follows the key (KeyGen
    /// gives 128 bits).
    /// </summary>
    public static class AES
    {
        public static byte[] Encrypt(string text, byte[] key, byte[] iv)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                return aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv);
            }
        }

        public static string Decrypt(byte[] data, byte[] key, byte[] iv)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                return Encoding.UTF8.GetString(aes.DecryptCbc(data, iv));
            }
        }
    }
}
