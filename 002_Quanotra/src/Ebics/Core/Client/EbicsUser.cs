/*
 * Represents one user with its ids, a certificate description built from name, email, country and
 * organization, and a password kept in a PasswordCallback. A CertificateManager, made by
 * CreateUserCertificates or LoadCertificates, fills the three certificates and private keys, and
 * ExportKeyStore needs that manager. The crypto methods use those keys: Authenticate signs with
 * X002, Sign signs with A005 after stripping line-end bytes, and Decrypt unwraps a transaction key
 * with E002 and then decrypts the data with it.
 */
using Quanotra.Ebics.Core.Certificates;
using Quanotra.Ebics.Core.Helpers;
using Quanotra.Ebics.Core.Interfaces;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
namespace Quanotra.Ebics.Core.Client
{
    public sealed class EbicsUser : IEbicsUser
    {
        private EbicsUser(string userId, string partnerId, string name, string description, string password)
        {
            UserId = userId;
            PartnerId = partnerId;
            Name = name;
            Description = description;
            this.PasswordCallback = new PasswordCallback(password);
        }

        /// <summary>
        /// MakeDescription builds the description here, while the UserParams constructor takes a
        /// ready description, so an exported user keeps its description unchanged.
        /// </summary>
        public EbicsUser(string userId, string partnerId, string name, string email, string country, string organization, string password)
          : this(userId, partnerId, name, MakeDescription(name, email, country, organization), password)
        {
        }

        public EbicsUser(UserParams parameter, string password)
          : this(parameter.UserId, parameter.PartnerId, parameter.Name, parameter.Description, password)
        {
        }

        public UserParams Export()
        {
            return new UserParams(UserId, PartnerId, Name, Description);
        }

        public void CreateUserCertificates()
        {
            // Each call makes a new manager and new keys, which replace the certificates and
            // private keys already on the user.
            this.manager = new CertificateManager(this);
            this.manager.Create();
        }
        public void LoadCertificates(byte[] keyStore)
        {
            this.manager = new CertificateManager(this);
            this.manager.Load(keyStore, this.PasswordCallback);
        }

        public byte[] ExportKeyStore()
        {
            // Only a user whose certificates were created or loaded on this instance can be
            // exported; setting the properties directly does not create a manager.
            if (this.manager == null)
            {
                throw new Exception("Cannot export user certificates");
            }
            return this.manager.Export(this.PasswordCallback);
        }

        public X509Certificate2 A005Certificate { get; set; }
        public X509Certificate2 X002Certificate { get; set; }
        public X509Certificate2 E002Certificate { get; set; }
        public RSAParameters A005PrivateKey { get; set; }
        public RSAParameters E002PrivateKey { get; set; }
        public RSAParameters X002PrivateKey { get; set; }
        public RSAParameters A005PublicKey
        {
            get
            {
                // The public keys are read from the certificates, so these getters need the
                // certificates set first.
                return A005Certificate.GetRSAPublicKey().ExportParameters(false);
            }
        }

        public RSAParameters E002PublicKey
        {
            get
            {
                return E002Certificate.GetRSAPublicKey().ExportParameters(false);
            }
        }

        public RSAParameters X002PublicKey
        {
            get
            {
                return X002Certificate.GetRSAPublicKey().ExportParameters(false);
            }
        }

        public String UserId { get; }
        public String PartnerId { get; }
        public String Description { get; }
        public String Name { get; }
        public String SecurityMedium
        {
            get
            {
                return "0000";
            }
        }

        public PasswordCallback PasswordCallback { get; }

        public byte[] Authenticate(byte[] digest)
        {
            // SignData hashes the given bytes with SHA-256 itself, then signs that hash with the
            // X002 private key using PKCS#1 v1.5 padding.
            var authCryptoService = new RSACryptoServiceProvider();
            authCryptoService.ImportParametersEx(this.X002PrivateKey);
            return authCryptoService.SignData(digest, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }

        public byte[] Decrypt(byte[] encryptedData, byte[] transactionKey)
        {
            var keyParams = KeyUtil.ConvertPrivateKey(this.E002PrivateKey);

            var decryptCrypto = CipherUtilities.GetCipher("RSA/NONE/PKCS1Padding");
            decryptCrypto.Init(false, keyParams);
            // For decryption BouncyCastle reports the input block size, so the loop decrypts
            // transactionKey one RSA block at a time; with a 256-byte block, a 512-byte key takes
            // two passes, at offsets 0 and 256.
            var blocksCount = decryptCrypto.GetBlockSize();
            var decryptedKey = new MemoryStream();
            var index = 0;
            for (var i = 0; i * blocksCount < transactionKey.Length; i++)
            {
                var currentBlock = decryptCrypto.DoFinal(transactionKey, i * blocksCount, blocksCount);
                decryptedKey.Write(currentBlock, index, currentBlock.Length);
                index = currentBlock.Length;
            }
            return Encryption.Decrypt(encryptedData, decryptedKey.ToArray());
        }

        public byte[] Sign(byte[] digest)
        {
            var signCryptoService = new RSACryptoServiceProvider();
            signCryptoService.ImportParametersEx(this.A005PrivateKey);
            // The CR, LF and SUB bytes are removed before hashing, so the same text gives the same
            // A005 signature whatever line endings it carries.
            return signCryptoService.SignData(EbicsUser.RemoveOSSpecificChars(digest), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }

        /// <summary>
        /// Copies every byte except 13, 10 and 26, so {65, 13, 10, 66} becomes {65, 66} and an
        /// empty array yields an empty array.
        /// </summary>
        public static byte[] RemoveOSSpecificChars(byte[] buf)
        {
            var memoryStream = new MemoryStream();
            for (var i = 0; i < buf.Length; i++)
            {
                if (buf[i] != 13 && buf[i] != 10 && buf[i] != 26) // no CR / LF / SUB
                {
                    memoryStream.WriteByte(buf[i]);
                }
            }
            return memoryStream.ToArray();
        }

        /// <summary>
        /// Builds a comma-separated string in the fixed order CN, C, O, E, skips null or empty
        /// parts and uppercases the country; name "Test", country "de" and organization "Org" give
        /// "CN=Test, C=DE, O=Org".
        /// </summary>
        private static string MakeDescription(string name, string email, string country, string organization)
        {
            var sb = new StringBuilder();

            sb.Append("CN=" + name);

            if (!string.IsNullOrEmpty(country))
            {
                sb.Append(", C=" + country.ToUpper());
            }

            if (!string.IsNullOrEmpty(organization))
            {
                sb.Append(", O=" + organization);
            }

            if (!string.IsNullOrEmpty(email))
            {
                sb.Append(", E=" + email);
            }

            return sb.ToString();
        }

        private CertificateManager manager;
    }
}
