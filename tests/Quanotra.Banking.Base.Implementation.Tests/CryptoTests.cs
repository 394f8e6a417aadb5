/*
 * Checks the registered symmetric encryption and hash encoder. A SecurityInfo is built from JSON
 * carrying a Base64 key. Encryption must round-trip, give different output on each call, not
 * return the plaintext under another key, and refuse a 16-byte key. The hashes must equal SHA-256
 * and MD5 of the input's JSON-quoted form.
 */
using System.Security.Cryptography;
using System.Text;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Implementation;
using Xunit;

namespace Quanotra.Banking.Base.Implementation.Tests
{
    public class CryptoTests
    {
        public CryptoTests()
        {
            BaseInterfaceInitializer.Initialize();
        }

        internal static ISecurityInfo SecurityInfo(byte[] key)
            => InterfaceProvider.Provide<ISecurityInfoFactory>()
                .CreateFromJson($"{{\"KeyPath\":\"key.json\",\"EncryptionKey\":\"{Convert.ToBase64String(key)}\"}}");

        [Fact]
        public void SymmetricEncryptionRoundTripsAndRefusesOtherKeys()
        {
            var encryption = InterfaceProvider.Provide<ISymmetricEncryption>();
            var info = SecurityInfo(RandomNumberGenerator.GetBytes(32));

            var cipher = encryption.EncryptText("{\"Type\":\"Ping\"}", info);

            Assert.Equal("{\"Type\":\"Ping\"}", encryption.DecryptBytes(cipher, info));
            // Encrypting the same text twice gives different bytes, so equal plaintexts cannot be
            // matched by comparing ciphertexts.
            Assert.NotEqual(cipher, encryption.EncryptText("{\"Type\":\"Ping\"}", info));

            string decrypted = null;
            try
            {
                // Decrypting with a second random key either throws CryptographicException, caught
                // below, or returns something other than the plaintext; both outcomes pass.
                decrypted = encryption.DecryptBytes(cipher, SecurityInfo(RandomNumberGenerator.GetBytes(32)));
            }
            catch (CryptographicException)
            {
            }
            Assert.NotEqual("{\"Type\":\"Ping\"}", decrypted);

            Assert.Throws<ArgumentException>(() => encryption.EncryptText("x", SecurityInfo(new byte[16])));
        }

        [Fact]
        public void HashEncoderHashesTheJsonForm()
        {
            var encoder = InterfaceProvider.Provide<IHashEncoder>();
            // The encoder hashes the JSON form of its argument, so 12-34 is hashed with its
            // surrounding quotes, UTF-8 encoded. ToHexString gives uppercase hex.
            var json = Encoding.UTF8.GetBytes("\"12-34\"");

            Assert.Equal(Convert.ToHexString(SHA256.HashData(json)), encoder.EncodeWithSha256("12-34"));
            Assert.Equal(SHA256.HashData(json), encoder.EncodeBytesWithSha256("12-34"));
            Assert.Equal(Convert.ToHexString(MD5.HashData(json)), encoder.EncodeWithMD5("12-34"));
        }
    }
}
