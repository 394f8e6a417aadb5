/*
 * Encrypts and decrypts bytes or whole files with Windows DPAPI in current-user scope and with no
 * extra entropy, so only the same Windows user account can decrypt what it produced.
 */
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Quanotra.Banking.Base.Implementation.Crypto
{
    /// <summary>
    /// Symmetric data encrypter using the ProtectedData windows dll.
    /// </summary>
    internal class ProtectedDataSessionEncrypter : Quanotra.Banking.Base.Crypto.ISessionEncrypter
    {
        public byte[] EncryptBytes(byte[] plainBytes) => ProtectedData.Protect(plainBytes, null, DataProtectionScope.CurrentUser);

        public byte[] DecryptBytes(byte[] encryptedBytes) => ProtectedData.Unprotect(encryptedBytes, null, DataProtectionScope.CurrentUser);

        /// <summary>
        /// Replaces the file's content in place using synchronous reads and writes, and the
        /// returned task is already complete.
        /// </summary>
        public async Task EncryptPath(string path)
        {
            var bytes = File.ReadAllBytes(path);
            var encryptedBytes = this.EncryptBytes(bytes);
            File.WriteAllBytes(path, encryptedBytes);
            await Task.FromResult(true);
        }

        public async Task DecryptPath(string path)
        {
            var bytes = File.ReadAllBytes(path);
            var decryptedBytes = this.DecryptBytes(bytes);
            File.WriteAllBytes(path, decryptedBytes);
            await Task.FromResult(true);
        }
    }
}
