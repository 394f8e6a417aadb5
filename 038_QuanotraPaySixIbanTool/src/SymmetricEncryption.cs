/*
 * Encrypts UTF-8 text with AES and decrypts it back, using either a raw key or a password run
 * through PBKDF2 (Rfc2898DeriveBytes). Each encryption draws a fresh random IV and puts it in
 * front of the ciphertext. The password variants also draw a random salt and put it in front of
 * that, so their output is salt, IV, ciphertext. The decrypt methods split these prefixes off by
 * the same sizes, so both sides must agree on sizes, mode, padding and iteration count.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Quanotra.Pay.SixIbanTool
{
    class SymmetricEncryption
    {
        /// <summary>
        /// KeySize and IvSize count bytes, while BlockSize counts bits, as Aes.BlockSize expects; a
        /// 32-byte key selects AES-256.
        /// </summary>
        private const int KeySize = 32;
        private const int IvSize = 16;
        private const int BlockSize = 128;
        private const int DerivationIterations = 1000;

        public byte[] EncryptText(string plainText, string encryptionKey)
        {
            // The key string must be Base64 that decodes to exactly KeySize bytes; otherwise
            // FormatException or the length check below throws.
            return EncryptText(plainText, Convert.FromBase64String(encryptionKey), KeySize, IvSize, BlockSize, CipherMode.CBC, PaddingMode.PKCS7);
        }

        public string DecryptBytes(byte[] encryptedBytes, string encryptionKey)
        {
            return DecryptBytes(encryptedBytes, Convert.FromBase64String(encryptionKey), KeySize, IvSize, BlockSize, CipherMode.CBC, PaddingMode.PKCS7);
        }

        public byte[] EncryptTextWithDerivedKey(string plainText,
            string key, 
            int keySize,
            int ivSize,
            int blockSize,
            CipherMode cipherMode,
            PaddingMode paddingMode,
            int derivationIterations)
        {
            var salt = GenerateRandomBytes(keySize);

            using var derivedKey = new Rfc2898DeriveBytes(key, salt, derivationIterations);
            var keyBytes = derivedKey.GetBytes(keySize);

            // With the defaults, "hello" is 5 UTF-8 bytes and PKCS7 pads it to one 16-byte block,
            // so the result is 32 salt + 16 IV + 16 ciphertext = 64 bytes.
            return salt.Concat(EncryptText(plainText, keyBytes, keySize, ivSize, blockSize, cipherMode, paddingMode)).ToArray();
        }

        public byte[] EncryptText(string plainText, 
            byte[] keyBytes, 
            int keySize,
            int ivSize,
            int blockSize,
            CipherMode cipherMode,
            PaddingMode paddingMode)
        {
            if (keyBytes.Length != keySize) throw new ArgumentException($@"Should have a length of {keySize} bytes", nameof(keyBytes));

            var ivBytes = GenerateRandomBytes(ivSize);

            var plainBytes = Encoding.UTF8.GetBytes(plainText);

            using var aes = Aes.Create();

            aes.BlockSize = blockSize;
            aes.Mode = cipherMode;
            aes.Padding = paddingMode;

            using var transform = aes.CreateEncryptor(keyBytes, ivBytes);

            using var ms = new MemoryStream();

            using var cs = new CryptoStream(ms, transform, CryptoStreamMode.Write);

            cs.Write(plainBytes, 0, plainBytes.Length);

            // The padded last block is written only here, so reading the stream before this call
            // would miss it.
            cs.FlushFinalBlock();

            // The IV must travel with the data because DecryptBytes reads it back from the first
            // ivSize bytes.
            var encryptedBytes = ivBytes.Concat(ms.ToArray()).ToArray();

            ms.Dispose();

            cs.Dispose();

            return encryptedBytes;
        }

        public string DecryptBytesWithDerivedKey(byte[] encryptedBytes,
            string key,
            int keySize,
            int ivSize,
            int blockSize,
            CipherMode cipherMode,
            PaddingMode paddingMode,
            int derivationIterations)
        {
            byte[] all = encryptedBytes;

            // The salt is the first keySize bytes, mirroring EncryptTextWithDerivedKey; the
            // remainder, IV plus ciphertext, goes on to DecryptBytes.
            var salt = all.Take(keySize).ToArray();

            var encryptedPart = all.Skip(keySize).Take(all.Length - keySize).ToArray();

            using var derivedKey = new Rfc2898DeriveBytes(key, salt, derivationIterations);

            var keyBytes = derivedKey.GetBytes(keySize);

            return DecryptBytes(encryptedPart, keyBytes, keySize, ivSize, blockSize, cipherMode, paddingMode);
        }

        public string DecryptBytes(byte[] encryptedBytes,
            byte[] keyBytes,
            int keySize,
            int ivSize,
            int blockSize,
            CipherMode cipherMode,
            PaddingMode paddingMode) {
            if (keyBytes.Length != keySize) throw new ArgumentException($@"Should have a length of {keySize} bytes", nameof(keyBytes));

            byte[] all = encryptedBytes;

            var ivBytes = all.Take(ivSize).ToArray();

            var encryptedPart = all.Skip(ivSize).Take(all.Length - ivSize).ToArray();

            using var aes = Aes.Create();

            aes.BlockSize = blockSize;
            aes.Mode = cipherMode;
            aes.Padding = paddingMode;


            using var transform = aes.CreateDecryptor(keyBytes, ivBytes);

            using var ms = new MemoryStream(encryptedPart);

            using var cs = new CryptoStream(ms, transform, CryptoStreamMode.Read);

            // Decryption output is never longer than its input, so a buffer the size of the
            // ciphertext is enough.
            var plainBytes = new byte[encryptedPart.Length];

            var decryptedByteCount = 0;
            // Read may return fewer bytes than asked for, so the loop continues until it returns 0
            // and counts only the bytes actually produced, which exclude the removed padding.
            int read;
            while ((read = cs.Read(plainBytes, decryptedByteCount, plainBytes.Length - decryptedByteCount)) > 0) decryptedByteCount += read;

            ms.Dispose();
            cs.Dispose();

            return Encoding.UTF8.GetString(plainBytes, 0, decryptedByteCount);
        }

        private byte[] GenerateRandomBytes(int length)
        {
            var bytes = new byte[length];

            // The cryptographic generator is used so that IVs and salts are unpredictable.
            using var rngCryptoServiceProvider = RandomNumberGenerator.Create();

            rngCryptoServiceProvider.GetBytes(bytes);

            return bytes;
        }
    }
}
