using System;
using System.Text;
using System.Xml.Serialization;
using Quanotra.Ebics.Core.Interfaces;
#if H003
using Quanotra.Ebics.V24.Core.Xml;
#endif

#if H003
namespace Quanotra.Ebics.V24.Core.Xml
#else
namespace Quanotra.Ebics.Core.Xml
#endif
{
	/// <summary>
	/// Parses the HPBData response payload and exposes the bank's authentication (X002) and
	/// encryption (E002) keys.
	/// </summary>
	public class HPBResponseOrderDataElement : DefaultResponseElement
	{
		private HPBResponseOrderDataType response;

		public HPBResponseOrderDataElement (EbicsCoreSession session, IContentFactory factory)
			: base(session, factory, "HPBData")
		{ }

		public virtual void Build()
		{
			Parse(Factory);

			response = DeserializeXml<HPBResponseOrderDataType>(Document);
		}

		/// <summary>
		/// Takes the first X509Data item as a string and encodes it with the platform default
		/// encoding; it throws if the bank sent no certificate.
		/// </summary>
		public byte[] BankX002Certificate { get { return Encoding.Default.GetBytes(Convert.ToString(response.AuthenticationPubKeyInfo.X509Data.Items[0])); } }
		public byte[] BankE002Certificate { get { return Encoding.Default.GetBytes(Convert.ToString(response.EncryptionPubKeyInfo.X509Data.Items[0])); } }
		public byte[] BankE002PublicKeyModulus { get { return response.EncryptionPubKeyInfo.PubKeyValue.RSAKeyValue.Modulus; } }
		public byte[] BankE002PublicKeyExponent { get { return response.EncryptionPubKeyInfo.PubKeyValue.RSAKeyValue.Exponent; } }
		public byte[] BankX002PublicKeyModulus { get { return response.AuthenticationPubKeyInfo.PubKeyValue.RSAKeyValue.Modulus; } }
		public byte[] BankX002PublicKeyExponent { get { return response.AuthenticationPubKeyInfo.PubKeyValue.RSAKeyValue.Exponent; } }
	}
}
