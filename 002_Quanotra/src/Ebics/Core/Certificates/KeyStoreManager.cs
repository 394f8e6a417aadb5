/*
 * Wraps a BouncyCastle PKCS#12 store. Load must run first, since it creates the store and keeps
 * the password that Save later reuses. The getters look entries up by alias and convert them to
 * .NET types, while Read, SetCertificateEntry and the GetPublicKey overloads parse certificates or
 * raw key parts from outside the store.
 */
using Quanotra.Ebics.Core.Helpers;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.X509.Store;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace Quanotra.Ebics.Core.Certificates
{
  public class KeyStoreManager
    {
        private Pkcs12Store keyStore;

        private char[] password;

        public virtual void Load(byte[] content, char[] password)
        {
            // A new store is made on each call, so loading again drops every entry from the
            // previous load.
            this.keyStore = new Pkcs12Store();
            this.password = password;
            Load(content);
        }
        public X509Certificate2 GetCertificate(string alias)
        {
            var cert = new X509Certificate2(this.keyStore.GetCertificate(alias).Certificate.GetEncoded());
            if (cert == null) { throw new ArgumentException("alias " + alias + " not found in the KeyStore"); }
            return cert;
        }

        public RSAParameters GetPrivateKey(string alias)
        {
            // The cast accepts only RSA private keys held in CRT form, and the result is converted
            // to .NET RSAParameters.
            var priKey = (RsaPrivateCrtKeyParameters)this.keyStore.GetKey(alias).Key;
            if (priKey == null) { throw new ArgumentException("private key not found for alias " + alias); }
            var privateParam = KeyUtil.ConvertPrivateKey(priKey);
            return privateParam;
        }

        public RSAParameters GetPublicKey(MemoryStream input)
        {
            var keyS = Read(input);
            var pubKey = keyS.GetRSAPublicKey();
            if (pubKey == null) { throw new ArgumentException("public key not found in stream"); }
            // Passing false exports only the modulus and public exponent.
            return pubKey.ExportParameters(false);
        }
        public virtual X509Certificate2 Read(MemoryStream input)
        {
            var cert = new X509Certificate2();
            cert.Import(input.ToArray());
            if (cert == null)
            {
                cert = (X509Certificate2)new PemReader(new StreamReader(input)).ReadObject();
            }
            return cert;
        }

        public RSAParameters GetPublicKey(byte[] publicExponent, byte[] modulus)
        {
            try
            {
                var keyDS = new RSACryptoServiceProvider();
                // Importing into a provider and exporting back yields the public parameters only;
                // any exception here is swallowed and a default RSAParameters with null fields is
                // returned instead.
                keyDS.ImportParametersEx(new RSAParameters() { Modulus = modulus, Exponent = publicExponent });
                return keyDS.ExportParameters(false);
            }
            catch (Exception)
            {
                return new RSAParameters();
            }
        }
        public void SetCertificateEntry(string alias, MemoryStream input)
        {
            var certParser = new X509CertificateParser();
            // Read parses the stream into a .NET certificate, which is exported again as DER and
            // reparsed into a BouncyCastle entry stored under alias.
            var cert = new X509CertificateEntry(certParser.ReadCertificate(Read(input).Export(X509ContentType.Cert)));
            this.keyStore.SetCertificateEntry(alias, cert);
        }

        public void Save(MemoryStream output)
        {
            this.keyStore.Save(output, this.password, new SecureRandom());
        }
        private void Load(byte[] content)
        {
            // Null content loads an empty store, so Load(null, password) starts a fresh key store
            // that Save can write.
            if (content == null)
            {
                this.keyStore.Load(null, null);
            }
            else
            {
                var stream = new MemoryStream(content);
                this.keyStore.Load(stream, this.password);
            }
        }
    }
}
