/*
 * Round-trips a SOAP message through the Quanotra.Xml.Soap extensions with a throwaway self-signed
 * certificate. On sending, the message is wrapped, signed and encrypted; on receipt it is
 * decrypted, checked and unwrapped, in reverse order. Two more tests expect SignatureException
 * when the signed text is changed and when the signature's validity has already run out. Received
 * documents keep their whitespace, since a signature covers the exact text.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Quanotra.Security;
using Quanotra.Xml.Soap;
using Xunit;

namespace Quanotra.Tests
{
	public class SoapHelperTests
	{
		[Fact]
		public void SignedEncryptedMessageRoundTrips()
		{
			var certificate = CreateCertificate ();
			var message = new XmlDocument ();
			message.LoadXml ("<Ping xmlns='urn:test'><Text>hello</Text></Ping>");

			var sent = message.AddSoapHeaderAndBody ().Sign (certificate).Encrypt (certificate).OuterXml;
			// Encryption must hide the body text in the serialised message.
			Assert.DoesNotContain ("hello", sent);

			var received = new XmlDocument { PreserveWhitespace = true };
			received.LoadXml (sent);
			var body = received.Decrypt (certificate).CheckSignature (certificate).RemoveSoapHeaderAndBody ();

			Assert.Equal ("hello", body.DocumentElement.InnerText);
		}

		[Fact]
		public void TamperedMessageFailsCheck()
		{
			var certificate = CreateCertificate ();
			var message = new XmlDocument ();
			message.LoadXml ("<Ping xmlns='urn:test'><Text>hello</Text></Ping>");
			// The text is edited after signing and sent unencrypted, so the check must report
			// Reasons.Tampered.
			var sent = message.AddSoapHeaderAndBody ().Sign (certificate).OuterXml.Replace ("hello", "hallo");

			var received = new XmlDocument { PreserveWhitespace = true };
			received.LoadXml (sent);

			Assert.Equal (SignatureException.Reasons.Tampered, Assert.Throws<SignatureException> (() => received.CheckSignature (certificate)).Reason);
		}

		[Fact]
		public void ExpiredMessageFailsCheck()
		{
			var certificate = CreateCertificate ();
			var message = new XmlDocument ();
			message.LoadXml ("<Ping xmlns='urn:test'><Text>hello</Text></Ping>");
			// A lifetime of minus one minute makes the message expired as soon as it is signed.
			var sent = message.AddSoapHeaderAndBody ().Sign (certificate, TimeSpan.FromMinutes (-1)).OuterXml;

			var received = new XmlDocument { PreserveWhitespace = true };
			received.LoadXml (sent);

			Assert.Throws<SignatureException> (() => received.CheckSignature (certificate));
		}

		/// <summary>
		/// Builds a version 3 self-signed certificate valid from a day ago to a day ahead, with a
		/// 2048-bit RSA key. It packs the certificate and key into a PKCS#12 blob and loads it
		/// back, so that the X509Certificate2 carries its private key.
		/// </summary>
		private static X509Certificate2 CreateCertificate()
		{
			// Not kept in Mono's key store: a persisted key's finalizer can crash the test host at exit.
			using (var rsa = new RSACryptoServiceProvider (2048) { PersistKeyInCsp = false })
			{
			var builder = new Mono.Security.X509.X509CertificateBuilder (3)
			{
				SerialNumber     = new byte[] { 1 },
				IssuerName       = "CN=Quanotra Test",
				SubjectName      = "CN=Quanotra Test",
				NotBefore        = DateTime.UtcNow.AddDays (-1),
				NotAfter         = DateTime.UtcNow.AddDays (1),
				SubjectPublicKey = rsa,
				Hash             = "SHA256",
			};
			var p12 = new Mono.Security.X509.PKCS12 { Password = "t" };
			p12.AddCertificate (new Mono.Security.X509.X509Certificate (builder.Sign (rsa)));
			p12.AddPkcs8ShroudedKeyBag (rsa);
			var certificate = new X509Certificate2 (p12.GetBytes (), "t", X509KeyStorageFlags.Exportable);
			// Mono's PKCS#12 import now and then loads no private key for a random key (about one in 300): make another.
			return certificate.PrivateKey != null ? certificate : CreateCertificate ();
			}
		}
	}
}
