/*
 * Converts RSA keys between .NET RSAParameters and BouncyCastle key parameters, generates key
 * pairs, reads a public key from a CSP blob and computes a public-key digest. Both sides hold
 * big-endian unsigned integers, bridged by ToBigInteger and ToByteArrayUnsigned.
 */
using System.Linq;
using System.Security.Cryptography;
using Quanotra.Ebics.Core.Exceptions;
using Quanotra.Ebics.Core.Helpers;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using System.Text;

namespace Quanotra.Ebics.Core.Certificates
{
    public static class KeyUtil
    {
        public static RsaKeyParameters ConvertPublicKey(RSAParameters key)
        {
            return new RsaKeyParameters(
                isPrivate: false,
                modulus: key.Modulus.ToBigInteger(),
                exponent: key.Exponent.ToBigInteger());
        }

        /// <summary>
        /// Needs every CRT field of the RSAParameters filled, as ExportParameters(true) provides.
        /// </summary>
        public static RsaKeyParameters ConvertPrivateKey(RSAParameters key)
        {
            var modulus            = key.Modulus.ToBigInteger();
            var publicExponent     = key.Exponent.ToBigInteger();
            var privateExponent    = key.D.ToBigInteger();
            var primeP             = key.P.ToBigInteger();
            var primeQ             = key.Q.ToBigInteger();
            var primeExponentP     = key.DP.ToBigInteger();
            var primeExponentQ     = key.DQ.ToBigInteger();
            var inverseQ           = key.InverseQ.ToBigInteger();

            return new RsaPrivateCrtKeyParameters(modulus, 
                                                  publicExponent, 
                                                  privateExponent, 
                                                  primeP, 
                                                  primeQ, 
                                                  primeExponentP, 
                                                  primeExponentQ, 
                                                  inverseQ);
        }

        /// <summary>
        /// Reverse of the CRT conversion: BouncyCastle's Exponent is the private exponent and goes
        /// to D, while PublicExponent goes to Exponent.
        /// </summary>
        public static RSAParameters ConvertPrivateKey(RsaPrivateCrtKeyParameters key)
        {
            RSAParameters key2 = default(RSAParameters);

            key2.Modulus = key.Modulus.ToByteArrayUnsigned();
            key2.Exponent = key.PublicExponent.ToByteArrayUnsigned();
            key2.D = key.Exponent.ToByteArrayUnsigned();
            key2.P = key.P.ToByteArrayUnsigned();
            key2.Q = key.Q.ToByteArrayUnsigned();
            key2.DP = key.DP.ToByteArrayUnsigned();
            key2.DQ = key.DQ.ToByteArrayUnsigned();
            key2.InverseQ = key.QInv.ToByteArrayUnsigned();

            return key2;
        }

        /// <summary>
        /// Both exports are taken before the provider is disposed; the first omits the private
        /// fields.
        /// </summary>
        public static KeyPair MakeKeyPair(int keySize)
        {
            RSAParameters publicKey, privateKey;

            using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider(keySize))
            {
                publicKey = provider.ExportParameters(false);
                privateKey = provider.ExportParameters(true);
            };

            return new KeyPair(publicKey, privateKey);
        }

        public static RSAParameters GetPublicKeyFromData(byte[] keyBytes)
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();

            rsa.ImportCspBlob(keyBytes);

            return rsa.ExportParameters(false);
        }

        /// <summary>
        /// The digest is SHA-256 over the ASCII text "exponent modulus" in hex; removeFirst strips
        /// a leading zero byte from an odd-length modulus first.
        /// </summary>
        public static byte[] GetKeyDigest(RSAParameters publicKey, bool removeFirst = true)
        {
            string exponent = Hex.EncodeHexString(publicKey.Exponent, true);
            
            string modulus;
            
            if (removeFirst)
                modulus = Hex.EncodeHexString(RemoveLeadingZero(publicKey.Modulus), true);
            else
                modulus = Hex.EncodeHexString(publicKey.Modulus, true);
            
            string keyString = exponent + " " + modulus;
            // Only one leading '0' of the whole text is removed; if the exponent encodes as
            // "010001", the text starts "10001 ".
            if (keyString[0] == '0')
            {
                keyString = keyString.Substring(1);
            }
            Sha256Digest digest = new Sha256Digest();

            byte[] hexHash = new byte[digest.GetDigestSize()];
            char[] hexArray;

            try
            {
                var keyBytes    = Encoding.ASCII.GetBytes(keyString);
                
                digest.BlockUpdate(keyBytes, 0, keyBytes.Length);
                digest.DoFinal(hexHash, 0);
            }
            catch (Org.BouncyCastle.Security.GeneralSecurityException e)
            {
                throw new EbicsException(e);
            }
            
            // The 32-byte hash becomes 64 hex characters, returned as their ASCII bytes rather
            // than the raw hash.
            hexArray = Hex.EncodeHex(hexHash, false);

            return Encoding.ASCII.GetBytes(hexArray);
        }
        
        private static byte[] RemoveLeadingZero(byte[] byteArray)
        {
            // A 257-byte modulus starting with 0x00 becomes 256 bytes, while a 256-byte one is
            // kept; an empty array fails on the index.
            if (byteArray[0] == '\0' && (byteArray.Length % 2) != 0)
            {
                return byteArray.Skip(1).ToArray();
            }
            return byteArray;
        }

        /// <summary>
        /// Sign 1 reads the bytes as an unsigned magnitude, so a set top bit never yields a
        /// negative value.
        /// </summary>
        private static BigInteger ToBigInteger(this byte[] value)
        {
            return new BigInteger(1, value);
        }
    }
}
