/*
 * Hashes arbitrary objects by serializing them to JSON with Newtonsoft's default settings, turning
 * the text into bytes with ToUTF8Bytes and running SHA-256 or MD5 over the result. Each public
 * method hands its bytes to a private byte-array overload: the Bytes variants return the raw
 * digest, and the others return it as uppercase hex. Salted variants append the caller's salt
 * after the JSON bytes before hashing, and GenerateSalt supplies a fresh random salt. Equal hashes
 * need identical JSON text, so the serialized object's property order and values decide the
 * result.
 */
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Newtonsoft.Json;
using System.Linq;
using System.Security.Cryptography;

namespace Quanotra.Banking.Base.Implementation.Crypto
{
    /// <summary>
    /// Hash encoder facility
    /// </summary>
    internal class HashEncoder : IHashEncoder
    {
        /// <summary>
        /// Draws 32 bytes from the cryptographic random number generator, so every call returns a
        /// new 256-bit salt.
        /// </summary>
        public byte[] GenerateSalt()
        {
            var salt = RandomNumberGenerator.Create();
            var bytes = new byte[32];
            salt.GetBytes(bytes);
            return bytes;
        }

        public string EncodeWithSha256(object obj)
        {
            var data = JsonConvert.SerializeObject(obj).ToUTF8Bytes();
            return this.EncodeWithSha256(data);
        }

        public byte[] EncodeBytesWithSha256(object obj)
        {
            var data = JsonConvert.SerializeObject(obj).ToUTF8Bytes();
            return this.EncodeBytesWithSha256(data);
        }

        public string EncodeWithSha256WithSalt(object obj, byte[] salt)
        {
            // The salt goes after the JSON bytes. For example, the 5 bytes of the JSON text "abc"
            // (quotes included) plus a 32-byte salt give 37 hashed bytes. A null salt makes Concat
            // throw ArgumentNullException.
            var data = JsonConvert.SerializeObject(obj).ToUTF8Bytes().Concat(salt).ToArray();
            return this.EncodeWithSha256(data);
        }

        public byte[] EncodeBytesWithSha256WithSalt(object obj, byte[] salt)
        {
            var data = JsonConvert.SerializeObject(obj).ToUTF8Bytes().Concat(salt).ToArray();
            return this.EncodeBytesWithSha256(data);
        }

        public string EncodeWithMD5(object obj)
        {
            var data = JsonConvert.SerializeObject(obj).ToUTF8Bytes();
            return this.EncodeWithMD5(data);
        }

        public byte[] EncodeBytesWithMD5(object obj)
        {
            var data = JsonConvert.SerializeObject(obj).ToUTF8Bytes();
            return this.EncodeBytesWithMD5(data);
        }

        public string EncodeWithMD5WithSalt(object obj, byte[] salt)
        {
            var data = JsonConvert.SerializeObject(obj).ToUTF8Bytes().Concat(salt).ToArray();
            return this.EncodeWithMD5(data);
        }

        public byte[] EncodeBytesWithMD5WithSalt(object obj, byte[] salt)
        {
            var data = JsonConvert.SerializeObject(obj).ToUTF8Bytes().Concat(salt).ToArray();
            return this.EncodeBytesWithMD5(data);
        }

        private string EncodeWithSha256(byte[] data)
        {
            // Formats each byte as two uppercase hex digits with the invariant culture, so a
            // 32-byte SHA-256 digest becomes a 64-character string.
            return string.Concat(this.EncodeBytesWithSha256(data).Select(b => b.ToString("X2", System.Globalization.CultureInfo.InvariantCulture)));
        }

        private byte[] EncodeBytesWithSha256(byte[] data)
        {
            return SHA256.Create().ComputeHash(data);
        }

        private string EncodeWithMD5(byte[] data)
        {
            // Uses the same hex formatting as the SHA-256 path, so the 16-byte MD5 digest yields
            // 32 characters.
            return string.Concat(this.EncodeBytesWithMD5(data).Select(b => b.ToString("X2", System.Globalization.CultureInfo.InvariantCulture)));
        }

        private byte[] EncodeBytesWithMD5(byte[] data)
        {
            return MD5.Create().ComputeHash(data);
        }
    }
}
