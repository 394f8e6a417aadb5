/*
 * Creates or loads a user's three RSA key pairs and their X.509 certificates for the A005, X002
 * and E002 roles, hands them to the IEbicsUser, and writes them out as one password-protected
 * PKCS#12 store. The six fields are the shared state: the Create* methods or Load fill them,
 * SetUserCertificates copies them onto the user, and WritePKCS12Certificate reads them back. Load
 * and WritePKCS12Certificate use the same aliases, the user id plus "-A005", "-X002" or "-E002",
 * so a store written here can be loaded again.
 */
using Quanotra.Ebics.Core.Helpers;
using Quanotra.Ebics.Core.Client;
using Quanotra.Ebics.Core.Exceptions;
using Quanotra.Ebics.Core.Interfaces;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Quanotra.Ebics.Core.Certificates
{
    public sealed class CertificateManager
    {
        public CertificateManager(IEbicsUser user)
        {
            this.user = user;
            this.generator = new X509Generator();
        }

        public void Create()
        {
            // The end date is 3650 days after the current local time and is shared by all three
            // certificates, while each start date is the moment its own Create* call runs.
            var oneYear = DateTime.Now.AddDays(365 * 10);

            CreateA005Certificate(oneYear);
            CreateX002Certificate(oneYear);
            CreateE002Certificate(oneYear);

            // The public Create* methods only fill the fields, so without this step the user would
            // keep its old certificates and keys.
            SetUserCertificates();
        }

        /// <summary>
        /// Calls MakeKeyPair for this role alone, builds the certificate from the user's
        /// Description and keeps the private key; the user itself is not updated here.
        /// </summary>
        public void CreateA005Certificate(DateTime end)
        {
            var keys = KeyUtil.MakeKeyPair(2048);
            this.a005Certificate = this.generator.GenerateA005Certificate(keys, this.user.Description, DateTime.Now, end);
            this.a005PrivateKey = keys.PrivateKey;
        }
        /// <summary>
        /// Same steps as CreateA005Certificate, for the X002 role.
        /// </summary>
        public void CreateX002Certificate(DateTime end)
        {
            var keys = KeyUtil.MakeKeyPair(2048);
            this.x002Certificate = this.generator.GenerateX002Certificate(keys, this.user.Description, DateTime.Now, end);
            this.x002PrivateKey = keys.PrivateKey;
        }
        /// <summary>
        /// Same steps as CreateA005Certificate, for the E002 role.
        /// </summary>
        public void CreateE002Certificate(DateTime end)
        {
            var keys = KeyUtil.MakeKeyPair(2048);
            this.e002Certificate = this.generator.GenerateE002Certificate(keys, this.user.Description, DateTime.Now, end);
            this.e002PrivateKey = keys.PrivateKey;
        }

        private void SetUserCertificates()
        {
            user.A005Certificate = this.a005Certificate;
            user.X002Certificate = this.x002Certificate;
            user.E002Certificate = this.e002Certificate;

            user.A005PrivateKey = this.a005PrivateKey;
            user.X002PrivateKey = this.x002PrivateKey;
            user.E002PrivateKey = this.e002PrivateKey;
        }

        public void Load(byte[] content, PasswordCallback pwdCallBack)
        {
            var ksManager = new KeyStoreManager();
            // A wrong password or malformed content fails inside the key store load, before any
            // field here is changed.
            ksManager.Load(content, pwdCallBack.Password);

            this.a005Certificate = ksManager.GetCertificate(this.user.UserId + "-A005");
            this.x002Certificate = ksManager.GetCertificate(this.user.UserId + "-X002");
            this.e002Certificate = ksManager.GetCertificate(this.user.UserId + "-E002");

            this.a005PrivateKey = ksManager.GetPrivateKey(this.user.UserId + "-A005");
            this.x002PrivateKey = ksManager.GetPrivateKey(this.user.UserId + "-X002");
            this.e002PrivateKey = ksManager.GetPrivateKey(this.user.UserId + "-E002");

            SetUserCertificates();
        }

        public byte[] Export(PasswordCallback passwordCallback)
        {
            return ExportPKCS12Certificate(passwordCallback.Password);
        }

        public byte[] ExportPKCS12Certificate(char[] password)
        {
            var output = new MemoryStream();
            WritePKCS12Certificate(password, output);

            return output.ToArray();
        }

        public void WritePKCS12Certificate(char[] password, Stream output)
        {
            // The .NET certificates are exported as DER and reparsed so the BouncyCastle store can
            // hold them; all three must already be set by Create or Load.
            var a005Entry = new X509CertificateParser().ReadCertificate(this.a005Certificate.Export(X509ContentType.Cert));
            var x002Entry = new X509CertificateParser().ReadCertificate(this.x002Certificate.Export(X509ContentType.Cert));
            var e002Entry = new X509CertificateParser().ReadCertificate(this.e002Certificate.Export(X509ContentType.Cert));

            var store = new Pkcs12Store();
            // Each alias maps to its private key, converted from RSAParameters, plus a chain of
            // one certificate.
            store.SetKeyEntry(user.UserId + "-A005", new AsymmetricKeyEntry(KeyUtil.ConvertPrivateKey(this.a005PrivateKey)), new[] { new X509CertificateEntry(a005Entry) });
            store.SetKeyEntry(user.UserId + "-X002", new AsymmetricKeyEntry(KeyUtil.ConvertPrivateKey(this.x002PrivateKey)), new[] { new X509CertificateEntry(x002Entry) });
            store.SetKeyEntry(user.UserId + "-E002", new AsymmetricKeyEntry(KeyUtil.ConvertPrivateKey(this.e002PrivateKey)), new[] { new X509CertificateEntry(e002Entry) });
            store.Save(output, password, new SecureRandom());
        }

        private readonly IEbicsUser user;
        private readonly X509Generator generator;
        private X509Certificate2 a005Certificate;
        private X509Certificate2 x002Certificate;
        private X509Certificate2 e002Certificate;
        private RSAParameters a005PrivateKey;
        private RSAParameters x002PrivateKey;
        private RSAParameters e002PrivateKey;
    }
}
