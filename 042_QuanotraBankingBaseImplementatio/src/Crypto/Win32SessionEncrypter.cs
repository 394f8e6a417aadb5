/*
 * Encrypts and decrypts bytes and files with Windows DPAPI in the current-user scope, so data can
 * only be decrypted under the same user account; the path methods read a whole file, transform it
 * with the byte methods and overwrite it in place.
 */
namespace Quanotra.Banking.Base.Implementation.Crypto
{
    using Quanotra.Banking.Base.Crypto;

    using System.Security.Cryptography;

    using System.IO;
    using System.Threading.Tasks;

    class Win32SessionEncrypter : ISessionEncrypter
    {
        public byte[] EncryptBytes(byte[] plainBytes)
        {
            return ProtectedData.Protect(plainBytes, null, DataProtectionScope.CurrentUser);
        }
        public byte[] DecryptBytes(byte[] encryptedBytes)
        {
            return ProtectedData.Unprotect(encryptedBytes, null, DataProtectionScope.CurrentUser);
        }
        public async Task EncryptPath(string path)
        {
            var plainBytes = File.ReadAllBytes (path);
            var encryptedBytes = this.EncryptBytes (plainBytes);
            File.WriteAllBytes (path, encryptedBytes);
            // The work above runs synchronously; this awaits a task that is already completed.
            await Task.FromResult (true);
        }
        public async Task DecryptPath(string path)
        {
            var encryptedBytes = File.ReadAllBytes (path);
            var plainBytes = this.DecryptBytes (encryptedBytes);
            File.WriteAllBytes (path, plainBytes);
            await Task.FromResult (true);
        }
    }
}
