/*
 * Checks the ToolBox helpers. A wrapped, signed and encrypted SOAP message is decrypted, verified
 * and unwrapped back to its text. A body changed after decryption makes the signature check throw.
 * A SOAP fault becomes a SoapFaultException with its code and detail. Case-data tuples written to
 * a file come back in order, and a wrong key is refused.
 */
using Quanotra.Brirelio3.ToolBox;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Xunit;

namespace Quanotra.Brirelio3.ToolBox.Tests
{
	public sealed class ToolBoxTests
	{
		[Fact]
		public void SignedAndEncryptedMessageIsReadBack()
		{
			var message = Secure("<Ping xmlns='urn:test'>plain-text</Ping>");

			// After encryption the body text is absent from the serialised XML.
			Assert.DoesNotContain("plain-text", message.OuterXml);
			// Order matters: decrypt, then check the signature, then strip the envelope.
			message.Decrypt(Certificate);
			message.CheckSignature(Certificate);
			message.RemoveSoapHeaderAndBody();
			Assert.Equal("plain-text", message.DocumentElement.InnerText);
		}

		[Fact]
		public void ChangedBodyFailsTheSignatureCheck()
		{
			var message = Secure("<Ping xmlns='urn:test'>plain-text</Ping>");
			message.Decrypt(Certificate);
			message.GetElementsByTagName("Ping")[0].InnerText = "changed";

			// Assert.Throws matches the exact type Exception, not a subclass of it.
			Assert.Throws<Exception>(() => message.CheckSignature(Certificate));
		}

		[Fact]
		public void SoapFaultBecomesAnException()
		{
			var fault = new XmlDocument();
			fault.LoadXml("<s:Fault xmlns:s='http://schemas.xmlsoap.org/soap/envelope/'><faultcode>s:Server</faultcode><faultstring>down</faultstring><detail><x/></detail></s:Fault>");

			var exception = Assert.Throws<SoapFaultException>(() => fault.ThrowIfSoapFault());
			Assert.Equal("s:Server", exception.Code);
			// Detail holds the inner XML of the detail element.
			Assert.Equal("<x />", exception.Detail);
		}

		[Fact]
		public void CaseDataIsReadBackInOrderAndAWrongKeyRefused()
		{
			var file = new FileInfo(Path.GetTempFileName());
			new[] { "Type".CreateTupleForString("Eiv"), "Done".CreateTupleForBool(true) }.Serialize(file);

			using (var data = file.Deserialize().GetEnumerator())
			{
				Assert.Equal("Eiv", data.ParseNextString("Type"));
				// The next tuple's key is Done, so asking for Error throws InvalidDataException.
				Assert.Throws<InvalidDataException>(() => data.ParseNextBool("Error"));
			}
			file.Delete();
		}

		private static XmlDocument Secure(string body)
		{
			// Whitespace is kept so the signed content is unchanged when it is checked later.
			var message = new XmlDocument { PreserveWhitespace = true };
			message.LoadXml(body);
			message.AddSoapHeaderAndBody();
			// Signing comes before encryption, which is the reverse of the order used when reading
			// back.
			SoapHelper.Sign(ref message, Certificate);
			message.Encrypt(Certificate);
			return message;
		}

		/// <summary>
		/// Loaded once per test run from the output folder, with an exportable key.
		/// </summary>
		private static readonly X509Certificate2 Certificate = new X509Certificate2(
			Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "test-client.p12"), "TEST_CLIENT_CERTIFICATE_PASSWORD", X509KeyStorageFlags.Exportable);
	}
}
