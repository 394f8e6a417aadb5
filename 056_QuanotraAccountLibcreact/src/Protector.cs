/*
 * Turns strings into storable Base64 text and back. On Windows the UTF-8 bytes are encrypted with
 * DPAPI for the current user; on other platforms they are only Base64-encoded. Unprotect reverses
 * whichever path Protect took, so a value must be read back on the same kind of platform and, on
 * Windows, by the same user.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;

namespace Quanotra.Account.Libcreact
{
    public class Protector
    {
        /// <summary>
        /// Passed to both Protect and Unprotect; data protected with one value cannot be
        /// unprotected with another.
        /// </summary>
        private static readonly byte[] additionalEntropy = new byte[] { 0, 0, 0, 0, 0 };

        public static string Protect(string data)
        {
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    var encryptedData = ProtectedData.Protect(
                        Encoding.UTF8.GetBytes(data),
                        additionalEntropy,
                        DataProtectionScope.CurrentUser
                    );
                    return Convert.ToBase64String(encryptedData);
                }
                else
                {
                    var encryptedData = Encoding.UTF8.GetBytes(data);
                    return Convert.ToBase64String(encryptedData);
                }
            }
            catch (CryptographicException)
            {
                throw new CryptographicException("Data was not encrypted.");
            }
        }

        public static string Unprotect(string data)
        {
            // Input that is not valid Base64 throws FormatException on either branch; only
            // CryptographicException is caught and rethrown.
            try
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    var decryptedData = ProtectedData.Unprotect(
                        Convert.FromBase64String(data),
                        additionalEntropy,
                        DataProtectionScope.CurrentUser
                    );
                    return Encoding.UTF8.GetString(decryptedData);
                }
                else
                {
                    var decryptedData = Convert.FromBase64String(data);
                    return Encoding.UTF8.GetString(decryptedData);
                }
            }
            catch (CryptographicException)
            {
                throw new CryptographicException("Data was not decrypted.");
            }
        }
    }
}
