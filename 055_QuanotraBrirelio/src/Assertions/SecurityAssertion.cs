/*
 * Supplies a WSE 3.0 policy assertion that attaches a filter only to responses arriving at the
 * client; the other three filter hooks return null, so outgoing requests and service-side traffic
 * get no filter from it. The input filter records each incoming envelope. When the security header
 * carries an encrypted key, it rewrites that key's certificate reference to name the local signing
 * token and verifies the key before handing the envelope to the base receive filter.
 * ValidateMessageSecurity, called by the base filter, can then require that body and timestamp are
 * signed with the encryption certificate. The two tokens and the flag pass unchanged from the
 * assertion to each filter it creates.
 */
namespace Quanotra.Brirelio.Assertions
{
	using Microsoft.Web.Services3;
	using Microsoft.Web.Services3.Design;
	using Microsoft.Web.Services3.Security;
	using Microsoft.Web.Services3.Security.Tokens;
	using System.Xml;

	class SecurityAssertion : SecurityPolicyAssertion
	{

		private readonly X509SecurityToken sigToken;
		private readonly X509SecurityToken encToken;
		private readonly bool forceResponseSignature;

		public SecurityAssertion(X509SecurityToken sigToken, X509SecurityToken encToken, bool forceResponseSignature)
		{
			this.sigToken = sigToken;
			this.encToken = encToken;
			this.forceResponseSignature = forceResponseSignature;
		}

		public override SoapFilter CreateClientInputFilter(FilterCreationContext context)
		{
			// An empty actor with isClient true makes the base filter read the default security
			// header in client mode.
			return new ClientInputFilter(string.Empty, true, this.sigToken, this.encToken, this.forceResponseSignature);
		}

		public override SoapFilter CreateClientOutputFilter(FilterCreationContext context)
		{
			return null;
		}

		public override SoapFilter CreateServiceInputFilter(FilterCreationContext context)
		{
			return null;
		}

		public override SoapFilter CreateServiceOutputFilter(FilterCreationContext context)
		{
			return null;
		}

		internal class ClientInputFilter : ReceiveSecurityFilter
		{

			private readonly X509SecurityToken sigToken;
			private readonly X509SecurityToken encToken;
			private readonly bool forceResponseSignature;

			public ClientInputFilter(string serviceActor, bool isClient, X509SecurityToken sigToken, X509SecurityToken encToken, bool forceResponseSignature)
				: base(serviceActor, isClient)
			{
				this.sigToken = sigToken;
				this.encToken = encToken;
				this.forceResponseSignature = forceResponseSignature;
			}

			public override SoapFilterResult ProcessMessage(SoapEnvelope envelope)
			{
				// Recording happens before any rewriting, so what is recorded is the response as
				// it arrived.
				TransferEngine.RecordSoapInput(envelope);

				XmlNamespaceManager nsmgr = new XmlNamespaceManager(envelope.NameTable);
				nsmgr.AddNamespace("wsse", @"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
				nsmgr.AddNamespace("soapenv", @"http://schemas.xmlsoap.org/soap/envelope/");
				nsmgr.AddNamespace("ds", @"http://www.w3.org/2000/09/xmldsig#");
				nsmgr.AddNamespace("soapenc", @"http://schemas.xmlsoap.org/soap/encoding/");
				nsmgr.AddNamespace("e", @"http://www.w3.org/2001/04/xmlenc#");

				// Only the first EncryptedKey is handled; with none, the envelope goes straight to
				// the base filter untouched.
				XmlNodeList keyInfo = envelope.SelectNodes("/soapenv:Envelope/soapenv:Header/wsse:Security/e:EncryptedKey/ds:KeyInfo", nsmgr);
				if (keyInfo.Count > 0)
				{
					XmlNodeList str = keyInfo[0].SelectNodes("wsse:SecurityTokenReference", nsmgr);

					XmlNodeList encryptedKeys = envelope.SelectNodes("/soapenv:Envelope/soapenv:Header/wsse:Security/e:EncryptedKey", nsmgr);

					// Remplace la référence (issue du serveur) vers le certificat
					// par une référence vers notre certificat de signature.
					SecurityTokenReference reference = new SecurityTokenReference(str[0] as XmlElement);
					// The new reference carries the identifier of the signing token this filter
					// was built with, so the base filter looks for the decryption key under that
					// certificate instead of the one the server named.
					KeyIdentifier keyIdentifier = new KeyIdentifier(this.sigToken.KeyIdentifier.Identifier);
					reference.KeyIdentifier = keyIdentifier;
					// RemoveAll drops the old children and attributes first, so KeyInfo ends up
					// holding only the new reference.
					keyInfo[0].RemoveAll();
					keyInfo[0].AppendChild(reference.GetXml(envelope));

					//	S'assure que le token est présent :

					EncryptedKeyToken token = new EncryptedKeyToken(encryptedKeys[0] as XmlElement);
					EncryptedKeyTokenManager manager = new EncryptedKeyTokenManager();
					// Any exception from verification leaves ProcessMessage before the base filter
					// runs.
					manager.VerifyToken(token);
				}

				return base.ProcessMessage(envelope);
			}

			public override void ValidateMessageSecurity(Microsoft.Web.Services3.SoapEnvelope envelope, Security security)
			{
				// With the flag off, this override checks nothing and accepts whatever the base
				// filter accepted.
				if (this.forceResponseSignature)
				{
					if (IsFaultMessage(envelope))
					{
						//	Dans les messages SOAP d'erreur, il n'y a pas de signature.
					}
					else
					{
						bool body = false;
						bool timestamp = false;

						if (null != security)
						{
							for (int i = 0; i < security.Elements.Count; ++i)
							{
								// Only signatures made with an X509 certificate whose thumbprint
								// matches the encryption token count; a response signed with any
								// other certificate leaves both flags false.
								if (security.Elements[i] is MessageSignature &&
									((MessageSignature) security.Elements[i]).SigningToken is X509SecurityToken &&
									((X509SecurityToken) ((MessageSignature) security.Elements[i]).SigningToken).Certificate.Thumbprint == this.encToken.Certificate.Thumbprint)
								{
									MessageSignature signature = (MessageSignature) security.Elements[i];
									System.Collections.ArrayList signatureReferences = signature.SignedInfo.References;

									// The flags accumulate over every matching signature, so body
									// and timestamp may be covered by two separate signatures.
									for (int j = 0; j < signatureReferences.Count; ++j)
									{
										SignatureReference reference = (SignatureReference) signatureReferences[j];
										if (reference.TargetElement.LocalName.Equals("Body") &&
											reference.TargetElement.NamespaceURI.Equals("http://schemas.xmlsoap.org/soap/envelope/"))
										{
											body = true;
										}
										if (reference.TargetElement.LocalName.Equals("Timestamp") &&
											reference.TargetElement.NamespaceURI.Equals("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"))
										{
											timestamp = true;
										}
									}
								}
							}
						}

						// A missing security header, no matching signature or a signature missing
						// either element all end here.
						if (body == false || timestamp == false)
						{
							throw new ResponseProcessingException("Response was not signed or not all required elements are signed!", null, envelope);
						}
					}
				}
			}

			private static bool IsFaultMessage(SoapEnvelope envelope)
			{
				XmlNamespaceManager nsmgr = new XmlNamespaceManager(envelope.NameTable);
				nsmgr.AddNamespace("soapenv", @"http://schemas.xmlsoap.org/soap/envelope/");
				// It is a fault only if Body has exactly one child element and that child is a
				// SOAP 1.1 Fault; a body with extra elements or a SOAP 1.2 fault still needs a
				// signature.
				XmlNodeList bodyElements = envelope.SelectNodes("/soapenv:Envelope/soapenv:Body/*", nsmgr);
				return bodyElements.Count == 1 &&
					bodyElements[0].LocalName.Equals("Fault") &&
					bodyElements[0].NamespaceURI.Equals("http://schemas.xmlsoap.org/soap/envelope/");
			}
		}
	}
}
