/*
 * Builds self-signed X.509 version 3 certificates for an RSA key pair, using the issuer name as
 * the subject as well. The three named entry points only pick a key usage code for Generate.
 * Generate converts the key pair with KeyUtil and adds basic constraints, key identifiers,
 * email-protection extended usage and a key usage. It then signs with the private key and checks
 * the result before returning it as an X509Certificate2. All public methods are virtual, so a
 * subclass can replace any of them.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Crypto.Parameters;

namespace Quanotra.Ebics.Core.Certificates
{
    public class X509Generator
    {
        public virtual X509Certificate2 GenerateA005Certificate(KeyPair keyPair, string issuer, DateTime notBefore, DateTime notAfter)
        {
            return Generate(keyPair, issuer, notBefore, notAfter, keyUsage: 1);
        }

        public virtual X509Certificate2 GenerateX002Certificate(KeyPair keyPair, string issuer, DateTime notBefore, DateTime notAfter)
        {
            return Generate(keyPair, issuer, notBefore, notAfter, keyUsage: 2);
        }

        public virtual X509Certificate2 GenerateE002Certificate(KeyPair keyPair, string issuer, DateTime notBefore, DateTime notAfter)
        {
            return Generate(keyPair, issuer, notBefore, notAfter, keyUsage: 3);
        }

        /// <summary>
        /// notBefore must not lie after the current time and notAfter not before it, since
        /// CheckValidity below throws otherwise; codes other than 1 to 3 get digital signature plus
        /// key encipherment.
        /// </summary>
        public virtual X509Certificate2 Generate(KeyPair keyPair, string issuer, DateTime notBefore, DateTime notAfter, int keyUsage)
        {
            // Serial number
            BigInteger serial = BigInteger.ValueOf(GenerateSerial());

            // Creation du generateur de certificat
            X509V3CertificateGenerator certGen = new X509V3CertificateGenerator();
            certGen.SetSerialNumber(serial);
            certGen.SetNotBefore(notBefore);
            certGen.SetNotAfter(notAfter);
            certGen.SetIssuerDN(new X509Name(issuer));
            // Subject and issuer are the same name, which makes the certificate self-signed and
            // lets Verify below use its own public key.
            certGen.SetSubjectDN(new X509Name(issuer));
            var publicKey = KeyUtil.ConvertPublicKey(keyPair.PublicKey);
            certGen.SetPublicKey(publicKey);

            // Set extensions
            certGen.AddExtension(X509Extensions.BasicConstraints, false, new BasicConstraints(true));
            certGen.AddExtension(X509Extensions.SubjectKeyIdentifier, false, GetSubjectKeyIdentifier(publicKey));
            // The authority identifier is built from the same public key, issuer name and serial
            // as the certificate itself, matching the self-signed setup.
            certGen.AddExtension(X509Extensions.AuthorityKeyIdentifier, false, GetAuthorityKeyIdentifier(publicKey, issuer, serial));


            // MailProtection extended usage
            Asn1EncodableVector extendedKeyUsage = new Asn1EncodableVector();
            extendedKeyUsage.Add(new Asn1Encodable[] { KeyPurposeID.IdKPEmailProtection });

            certGen.AddExtension(X509Extensions.ExtendedKeyUsage, false, new ExtendedKeyUsage(new DerSequence(extendedKeyUsage)));

            switch (keyUsage)
            {
                case 1:
                    certGen.AddExtension(X509Extensions.KeyUsage, false, new KeyUsage(KeyUsage.NonRepudiation));
                    break;
                case 2:
                    certGen.AddExtension(X509Extensions.KeyUsage, false, new KeyUsage(KeyUsage.DigitalSignature));
                    break;
                case 3:
                    certGen.AddExtension(X509Extensions.KeyUsage, false, new KeyUsage(KeyUsage.KeyAgreement));
                    break;
                default:
                    certGen.AddExtension(X509Extensions.KeyUsage, false, new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.KeyEncipherment));
                    break;
            }

            // Signature avec la cle privée RSA et le SecureRandom
            ISignatureFactory signatureFactory = new Asn1SignatureFactory("SHA512WITHRSA", KeyUtil.ConvertPrivateKey(keyPair.PrivateKey), new SecureRandom());

            // Generation du certificat
            Org.BouncyCastle.X509.X509Certificate certificate = certGen.Generate(signatureFactory);
            // Throws if the current local time falls outside the notBefore to notAfter range.
            certificate.CheckValidity(DateTime.Now);
            // Checks the signature against the public key, which fails if the two halves of the
            // key pair do not belong together.
            certificate.Verify(publicKey);

            // Only the DER encoding is passed on, so the returned certificate carries no private
            // key.
            return new X509Certificate2(certificate.GetEncoded());
        }

        private AuthorityKeyIdentifier GetAuthorityKeyIdentifier(RsaKeyParameters publicKey, string issuer, BigInteger serial)
        {
            var subjectPublicKeyInfo = Org.BouncyCastle.X509.SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(publicKey);

            Asn1EncodableVector vect = new Asn1EncodableVector();
            vect.Add(new Asn1Encodable[] { new GeneralName(new X509Name(issuer)) });

            return new AuthorityKeyIdentifier(subjectPublicKeyInfo, new GeneralNames(new GeneralName(new DerSequence(vect), 0)), serial);
        }
        
        private SubjectKeyIdentifier GetSubjectKeyIdentifier(RsaKeyParameters publicKey)
        {
            return new SubjectKeyIdentifier(Org.BouncyCastle.X509.SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(publicKey));
        }

        private long GenerateSerial()
        {
            var t = DateTime.Now;

            t = t.ToUniversalTime();
            // UTC ticks count 100-nanosecond steps, so two certificates made within the same tick
            // get the same serial number.
            return t.Ticks;
        }
    }
}
