using System;
using System.Security.Cryptography.X509Certificates;
using Quanotra.Ebics.Core.Configuration;

#if H003
namespace Quanotra.Ebics.V24.Core.Xml
#else
namespace Quanotra.Ebics.Core.Xml
#endif
{
	/// <summary>
	/// Builds the HIA order data: the encryption key (E002) and authentication key (X002), each
	/// with a certificate only when the bank uses certificates.
	/// </summary>
	public class HIARequestOrderDataElement : DefaultEbicsRootElement
	{
		public HIARequestOrderDataElement (EbicsCoreSession session)
			: base(session)
		{ }

		public void Build()
		{
			X509DataType x509DataE002 = null;
			if (Session.Bank.UseCertificate)
			{
				x509DataE002 = EbicsXmlFactory.CreateX509DataType(Session.User.Description, Session.User.E002Certificate.Export(X509ContentType.Cert));
			}
			// Both key timestamps use local time at build time.
			var pubKeyValueE002 = EbicsXmlFactory.CreateH003PubKeyValueType(EbicsXmlFactory.CreateRSAKeyValueType(Session.User.E002PublicKey.Exponent, Session.User.E002PublicKey.Modulus), DateTime.Now);
			var encryptionPubKeyInfo = EbicsXmlFactory.CreateEncryptionPubKeyInfoType(Settings.EncryptionVersion, pubKeyValueE002, x509DataE002);

			X509DataType x509DataX002 = null;
			if (Session.Bank.UseCertificate)
			{
				x509DataX002 = EbicsXmlFactory.CreateX509DataType(Session.User.Description, Session.User.X002Certificate.Export(X509ContentType.Cert));
			}

			var pubKeyValueX002 = EbicsXmlFactory.CreateH003PubKeyValueType(EbicsXmlFactory.CreateRSAKeyValueType(Session.User.X002PublicKey.Exponent, Session.User.X002PublicKey.Modulus), DateTime.Now);
			var authenticationPubKeyInfo = EbicsXmlFactory.CreateAuthenticationPubKeyInfoType(Settings.AuthenticationVersion, pubKeyValueX002, x509DataX002);

			var data = EbicsXmlFactory.CreateHIARequestOrderDataType(authenticationPubKeyInfo, encryptionPubKeyInfo, Session.Partner.PartnerId, Session.User.UserId);

			// Serialized with the prefix "xd".
			Document = SerializeObject(data, "xd");
		}
	}
}
