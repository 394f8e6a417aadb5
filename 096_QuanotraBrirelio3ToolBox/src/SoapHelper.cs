/*
 * Wraps payloads in a SOAP envelope and unwraps them, and adds or checks WS-Security on the
 * envelope. Encryption replaces the body content with an AES-256 EncryptedData and puts an
 * RSA-encrypted copy of that session key, tagged with the certificate's subject key identifier, in
 * the Security header. Signing adds a Timestamp, a BinarySecurityToken and an XML signature over
 * the Timestamp and Body. Every operation builds its own namespace manager and walks Envelope,
 * Header, Security and Body through the shared lookup helpers, so all of them expect the root to
 * be a soapenv Envelope with a Header. AddSoapHeaderAndBody therefore comes before Encrypt or
 * Sign, and RemoveSoapHeaderAndBody comes after Decrypt.
 */
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using SecurityTools = System.Security.Cryptography.Xml;
using System.IO;
using System;
using System.Security.Cryptography;
using System.Linq;
using Quanotra.Security;

namespace Quanotra.Brirelio3.ToolBox
{
	public static class SoapHelper
	{
		/// <summary>
		/// Returns true only when the string parses as XML and the root element is in the SOAP 1.1
		/// envelope namespace; the root's local name is not compared, so any element in that
		/// namespace passes.
		/// </summary>
		public static bool IsSoap(this string message)
		{
			// A null string is treated as non-SOAP rather than passed to LoadXml.
			if (message == null)
			{
				return false;
			}
			XmlDocument xmlMessage = new XmlDocument();
			// Only XmlException is mapped to false; malformed text returns false instead of
			// propagating.
			try
			{
				xmlMessage.LoadXml(message);
			}
			catch (XmlException)
			{
				return false;
			}
			
			// A successful LoadXml always yields a root element, so DocumentElement is set here.
			if (xmlMessage.DocumentElement.NamespaceURI != XmlNamespace.SoapEnvelope)
			{
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// If the message contains a soap fault, this method throws the corresponding exception.
		/// </summary>
		/// <param name="xmlMessage"></param>
		public static void ThrowIfSoapFault(this XmlDocument xmlMessage)
		{
			var xmlNamespaceManager = CreateXmlNamespaceManager(xmlMessage);
			// The path is absolute, so it matches only when the document's root element is a Fault
			// in the envelope namespace.
			var xPath = "/" + XmlPrefix.SoapEnvelope + ":Fault";
			var faultNode = xmlMessage.SelectSingleNode(xPath, xmlNamespaceManager);
			if (faultNode != null)
			{
				// Each part is looked up as an unqualified child; a missing part becomes an empty
				// string, so the exception always receives four strings.
				var faultCode = GetSoapFaultPart(faultNode, "faultcode");
				var faultString = GetSoapFaultPart(faultNode, "faultstring");
				var faultActor = GetSoapFaultPart(faultNode, "faultactor");
				var faultDetail = GetSoapFaultPart(faultNode, "detail");
				throw new SoapFaultException(faultCode, faultString, faultActor, faultDetail);
			}
		}

		/// <summary>
		/// Returns InnerXml, so markup inside a part such as detail is kept as text rather than
		/// flattened.
		/// </summary>
		static string GetSoapFaultPart(XmlNode faultNode, string faultPart)
		{
			// Without a namespace manager the name matches only a child element that has no
			// namespace.
			var faultCodeNode = faultNode.SelectSingleNode(faultPart);
			if (faultCodeNode == null)
			{
				return "";
			}
			return faultCodeNode.InnerXml;
		}

		/// <summary>
		/// Adds a SOAP header and a SOAP body to the message.
		/// The original content is moved inside the SOAP body.
		/// </summary>
		/// <param name="xmlMessage"></param>
		/// <returns></returns>
		public static void AddSoapHeaderAndBody(this XmlDocument xmlMessage)
		{
			// The three elements are created unattached; nothing in the document changes until the
			// request is detached.
			var envelope = xmlMessage.CreateElement(XmlPrefix.SoapEnvelope, "Envelope", XmlNamespace.SoapEnvelope);
			var header = xmlMessage.CreateElement(XmlPrefix.SoapEnvelope, "Header", XmlNamespace.SoapEnvelope);
			var body = xmlMessage.CreateElement(XmlPrefix.SoapEnvelope, "Body", XmlNamespace.SoapEnvelope);

			var request = xmlMessage.DocumentElement;
			// XmlDocument allows only one document element, so appending the envelope while the
			// request is still the root would throw.
			xmlMessage.RemoveChild(request); // must be removed here

			xmlMessage.AppendChild(envelope);
			envelope.AppendChild(header);
			envelope.AppendChild(body);
			// Resulting shape: Envelope holding an empty Header and a Body whose only child is the
			// former root.
			body.AppendChild(request);
		}
		
		/// <summary>
		/// Removes the SOAP header and body from the messages. The message must therefore not be encrypted.
		/// </summary>
		/// <param name="xmlMessage"></param>
		/// <returns></returns>
		public static void RemoveSoapHeaderAndBody(this XmlDocument xmlMessage)
		{
			// Precondition: the payload is the first child node of Body, and Body holds plaintext,
			// not EncryptedData.
			var xmlNamespaceManager = CreateXmlNamespaceManager(xmlMessage);
			var body = GetBodyNode(xmlMessage, xmlNamespaceManager);
			var request = body.ChildNodes[0];
			// Removing the envelope drops the Header and any later Body children; the request node
			// still belongs to this document, so it can become the new root.
			xmlMessage.RemoveChild(xmlMessage.DocumentElement);
			xmlMessage.AppendChild(request);
		}

		/// <summary>
		/// Both ids are generated up front so each element can point at the other: EncryptedData's
		/// KeyInfo names the session key id, and the EncryptedKey's ReferenceList names the data
		/// id.
		/// </summary>
		public static void Encrypt(this XmlDocument xmlMessage, X509Certificate2 certificate)
		{
			var xmlNamespaceManager = CreateXmlNamespaceManager(xmlMessage);

			string encryptedDataId = GenerateId("ED");
			string sessionKeyId = GenerateId("SK");;
			// Create a new random symmetric key to encrypt the SOAP body
			using (var sessionKey = new RijndaelManaged())
			{
				// KeySize is set before Key is first read, so the lazily generated key is 32
				// bytes; this matches the aes256-cbc method written on the EncryptedData.
				sessionKey.KeySize = 256;

				// EncryptSessionKey prepends into the Security element, which GetSecurityNode
				// would return as null if it had not been created here.
				CreateSecurityNodeIdNotDefined(xmlMessage, xmlNamespaceManager);

				EncryptBody(xmlMessage, xmlNamespaceManager, sessionKey, encryptedDataId, sessionKeyId);

				// The using block disposes the session key after this call; from then on the key
				// exists only RSA-encrypted in the header.
				EncryptSessionKey(xmlMessage, certificate, xmlNamespaceManager, sessionKey, encryptedDataId, sessionKeyId);
			}
		}

		static void EncryptBody(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager, RijndaelManaged sessionKey, string encryptedDataId, string sessionKeyId)
		{
			var body = GetBodyNode(xmlMessage, xmlNamespaceManager);
			var encryptedXml = new SecurityTools.EncryptedXml(xmlMessage);
			// The true flag encrypts only the Body's content, matching the Content type, so the
			// Body element itself stays and later receives EncryptedData as its only child.
			var encryptedData = new SecurityTools.EncryptedData
			{
				CipherData = new SecurityTools.CipherData(encryptedXml.EncryptData(body, sessionKey, true)),
				EncryptionMethod = new SecurityTools.EncryptionMethod("http://www.w3.org/2001/04/xmlenc#aes256-cbc"),
				Id = encryptedDataId,
				Type = "http://www.w3.org/2001/04/xmlenc#Content"
			};

			// The KeyInfo points to the EncryptedKey by "#" plus the session key id;
			// GetSessionKeyId reads this URI back when decrypting.
			var securityTokenReferenceNode = CreateSecurityTokenReferenceNodeForSessionKey(xmlMessage, sessionKeyId);
			var sessionKeyIdKeyInfo = new SecurityTools.KeyInfoNode(securityTokenReferenceNode);
			encryptedData.KeyInfo.AddClause(sessionKeyIdKeyInfo);

			// GetXml builds the element outside this document, so a deep ImportNode copy is needed
			// before it can be appended.
			XmlNode encryptedNode = xmlMessage.ImportNode(encryptedData.GetXml(), true);
			// The plaintext children go first, leaving the ciphertext element as Body's single
			// child.
			RemoveAllChildren(body);
			body.AppendChild(encryptedNode);
		}

		static void EncryptSessionKey(XmlDocument xmlMessage, X509Certificate2 certificate, XmlNamespaceManager xmlNamespaceManager, RijndaelManaged sessionKey, string encryptedDataId, string sessionKeyId)
		{
			// The certificate's public key must be an RSACryptoServiceProvider, or this cast
			// throws InvalidCastException.
			var publicKey = (RSACryptoServiceProvider)certificate.PublicKey.Key;
			var encryptedKey = new SecurityTools.EncryptedKey
			{
				CipherData = new SecurityTools.CipherData(SecurityTools.EncryptedXml.EncryptKey(sessionKey.Key, publicKey, false)),
				EncryptionMethod = new SecurityTools.EncryptionMethod("http://www.w3.org/2001/04/xmlenc#rsa-1_5"),
				Id = sessionKeyId
			};
			// The recipient certificate is named by its subject key identifier instead of being
			// embedded; CheckEncryptionCertificate compares against the same value.
			var securityTokenReferenceNode = CreateSecurityTokenReferenceNode(xmlMessage, certificate);
			var securityToken = new SecurityTools.KeyInfoNode(securityTokenReferenceNode);
			encryptedKey.KeyInfo.AddClause(securityToken);

			var dataReference = new SecurityTools.DataReference()
			{
				Uri = "#" + encryptedDataId
			};
			// This ReferenceList entry is the link that CheckEncryptedDataId requires before it
			// decrypts.
			encryptedKey.ReferenceList.Add(dataReference);

			var encryptedNode = xmlMessage.ImportNode(encryptedKey.GetXml(), true);
			var xmlElementSecurity = GetSecurityNode(xmlMessage, xmlNamespaceManager);
			// Prepending puts EncryptedKey ahead of any Timestamp, token or Signature already in
			// the Security header.
			xmlElementSecurity.PrependChild(encryptedNode);
		}

		/// <summary>
		/// Builds a SecurityTokenReference whose KeyIdentifier has unqualified ValueType and
		/// EncodingType attributes and a single text child; CheckEncryptionCertificate expects
		/// exactly these values.
		/// </summary>
		static XmlElement CreateSecurityTokenReferenceNode(XmlDocument xmlMessage, X509Certificate2 certificate)
		{
			var securityTokenReference = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "SecurityTokenReference", XmlNamespace.WsSecurity);
			
			var keyIdentifierNode = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "KeyIdentifier", XmlNamespace.WsSecurity);
			securityTokenReference.AppendChild(keyIdentifierNode);
			
			var valueType = xmlMessage.CreateAttribute("ValueType");
			valueType.Value = XmlNamespace.X509TokenProfile + "#X509SubjectKeyIdentifier";
			keyIdentifierNode.Attributes.Append(valueType);
			var encodingType = xmlMessage.CreateAttribute("EncodingType");
			encodingType.Value = XmlNamespace.WsSoapMessageSecurity + "#Base64Binary";
			keyIdentifierNode.Attributes.Append(encodingType);

			var subjectKeyId = GetEncodedSubjectKeyId(certificate);
			var textNode = xmlMessage.CreateTextNode(subjectKeyId);
			keyIdentifierNode.AppendChild(textNode);

			return securityTokenReference;
		}

		/// <summary>
		/// Takes the certificate's own subject key identifier extension or, if absent, one derived
		/// from its public key, so sender and receiver compute the same string from the same
		/// certificate.
		/// </summary>
		static string GetEncodedSubjectKeyId(X509Certificate2 certificate)
		{
			var oid = XmlConstant.SubjectKeyIdOid;
			var extensions = certificate.Extensions;
			// The collection indexer returns null for a missing extension, and casting null
			// succeeds, so the fallback below handles certificates without the extension.
			var subjectKeyIdExtension = (X509SubjectKeyIdentifierExtension)extensions[oid];
			if (subjectKeyIdExtension == null)
			{
				subjectKeyIdExtension = new X509SubjectKeyIdentifierExtension(certificate.PublicKey, false);
			}
			var rawKeyId = subjectKeyIdExtension.RawData;
			
			// skip the first 2 bytes because they are used for encoding
			const int startIndex = 2;
			// For a 20-byte identifier, RawData holds 22 bytes, so length is 20 and only the
			// identifier bytes are Base64-encoded.
			var length = rawKeyId.Length - startIndex;
			return Convert.ToBase64String(rawKeyId, startIndex, length);
		}

		/// <summary>
		/// Order: both ids are read from the EncryptedData, then the session key is decrypted and
		/// its EncryptedKey is removed, then the body is decrypted in place.
		/// </summary>
		public static void Decrypt(this XmlDocument xmlMessage, X509Certificate2 certificate)
		{
			var xmlNamespaceManager = CreateXmlNamespaceManager(xmlMessage);

			var encryptedDataId = GetEncryptedDataId(xmlMessage, xmlNamespaceManager);
			var sessionKeyId = GetSessionKeyId(xmlMessage, xmlNamespaceManager);
			var sessionKey = DecryptSessionKey(xmlMessage, xmlNamespaceManager, certificate, encryptedDataId, sessionKeyId);

			DecryptBody(xmlMessage, xmlNamespaceManager, sessionKey);
		}

		static string GetEncryptedDataId(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			var encryptedDataNode = GetEncryptedDataNode(xmlMessage, xmlNamespaceManager);
			// This reads the unqualified Id attribute that EncryptedData.GetXml writes.
			var encryptedDataId = encryptedDataNode.Attributes["Id"];
			return encryptedDataId.Value;
		}

		static string GetSessionKeyId(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			var encryptedDataNode = GetEncryptedDataNode(xmlMessage, xmlNamespaceManager);
			// KeyInfo is in the XML signature namespace even inside EncryptedData, which is why
			// the ds prefix is used here.
			string xPath = XmlPrefix.DigitalSignature + ":KeyInfo/" + XmlPrefix.WsSecurity + ":SecurityTokenReference/" + XmlPrefix.WsSecurity + ":Reference/@URI";
			var encryptedDataIdAttribute = encryptedDataNode.SelectSingleNode(xPath, xmlNamespaceManager);
			// Substring(1) strips the leading '#', so "#SK-" followed by a GUID becomes the bare
			// Id of the EncryptedKey.
			return encryptedDataIdAttribute.Value.Substring(1);
		}

		/// <summary>
		/// Before any RSA operation, checks that the key references this data id, uses rsa-1_5 and
		/// was encrypted for this certificate's subject key identifier; any mismatch throws.
		/// </summary>
		static byte[] DecryptSessionKey(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager, X509Certificate2 certificate, string encryptedDataId, string sessionKeyId)
		{
			var encryptedKey = GetSessionKeyNode(xmlMessage, xmlNamespaceManager, sessionKeyId);
			if (encryptedKey == null)
			{
				throw new Exception("Encrypted key not found");
			}
			CheckEncryptedDataId(encryptedKey, xmlNamespaceManager, encryptedDataId);
			var rsaEncryption = "http://www.w3.org/2001/04/xmlenc#rsa-1_5";
			CheckEncryptionMethod(encryptedKey, xmlNamespaceManager, rsaEncryption);
			CheckEncryptionCertificate(encryptedKey, xmlNamespaceManager, certificate);

			var cipherValueXPath = XmlPrefix.XmlEncoding + ":CipherData/" + XmlPrefix.XmlEncoding + ":CipherValue";
			var cipherValue = encryptedKey.SelectSingleNode(cipherValueXPath, xmlNamespaceManager);
			// The certificate must carry a private key that is an RSACryptoServiceProvider.
			var privateKey = (RSACryptoServiceProvider)certificate.PrivateKey;
			// CipherValue holds Base64 text; the false flag selects the same PKCS#1 v1.5 padding
			// as EncryptSessionKey.
			var sessionKeyValue = Convert.FromBase64String(cipherValue.InnerText);
			var decryptedSessionKey = SecurityTools.EncryptedXml.DecryptKey(sessionKeyValue, privateKey, false);
			// The used EncryptedKey is removed from the Security header, so Decrypt cannot run a
			// second time on the same document.
			encryptedKey.ParentNode.RemoveChild(encryptedKey);

			return decryptedSessionKey;
		}

		static void DecryptBody(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager, byte[] sessionKey)
		{
			var encryptedDataXmlElement = GetEncryptedDataNode(xmlMessage, xmlNamespaceManager);
			var aes256cbc = "http://www.w3.org/2001/04/xmlenc#aes256-cbc";
			// The algorithm URI is checked before the key is applied, so a body declaring another
			// cipher throws first.
			CheckEncryptionMethod(encryptedDataXmlElement, xmlNamespaceManager, aes256cbc);

			using (var aesCryptoServiceProvider = new AesCryptoServiceProvider())
			{
				// The key length comes from the session key bytes, 32 for AES-256; EncryptedXml
				// stores the IV in front of the ciphertext, so DecryptData finds the IV without it
				// being set here.
				aesCryptoServiceProvider.Key = sessionKey;
				aesCryptoServiceProvider.Mode = CipherMode.CBC;
				var encryptedData = new SecurityTools.EncryptedData();
				encryptedData.LoadXml(encryptedDataXmlElement);
				var encryptedXml = new SecurityTools.EncryptedXml(xmlMessage);
				var decryptedData = encryptedXml.DecryptData(encryptedData, aesCryptoServiceProvider);
				// ReplaceData parses the decrypted bytes as XML and puts the resulting nodes where
				// EncryptedData was, restoring Body's original children.
				encryptedXml.ReplaceData(encryptedDataXmlElement, decryptedData);
			}
		}

		static void CheckEncryptedDataId(XmlElement sessionKeyNode, XmlNamespaceManager xmlNamespaceManager, string encryptedDataId)
		{
			// The id is embedded in the XPath, so a DataReference whose URI is exactly "#" plus
			// the id must exist.
			var xPath = XmlPrefix.XmlEncoding + ":ReferenceList/" + XmlPrefix.XmlEncoding + ":DataReference[@URI='#" + encryptedDataId + "']";
			var xmlElement = sessionKeyNode.SelectSingleNode(xPath, xmlNamespaceManager);
			if (xmlElement == null)
			{
				throw new Exception("Encrypted body id is not referenced in encrypted key.");
			}
		}

		/// <summary>
		/// Compares the Algorithm attribute as an exact string, with separate errors for a missing
		/// attribute and a different value.
		/// </summary>
		static void CheckEncryptionMethod(XmlElement xmlElement, XmlNamespaceManager xmlNamespaceManager, string expectedAlgorithm)
		{
			var xPath = XmlPrefix.XmlEncoding + ":EncryptionMethod/@Algorithm";
			var attributeXmlNode = xmlElement.SelectSingleNode(xPath, xmlNamespaceManager);
			if (attributeXmlNode == null)
			{
				throw new Exception("Encryption algorithm not found.");
			}
			if (attributeXmlNode.Value != expectedAlgorithm)
			{
				throw new Exception("Invalid encryption algorithm.");
			}
		}

		/// <summary>
		/// Mirrors CreateSecurityTokenReferenceNode: each attribute must match exactly, and the
		/// KeyIdentifier must hold a single child node.
		/// </summary>
		static void CheckEncryptionCertificate(XmlElement encryptedKey, XmlNamespaceManager xmlNamespaceManager, X509Certificate2 certificate)
		{
			var xPath = XmlPrefix.DigitalSignature + ":KeyInfo/" + XmlPrefix.WsSecurity + ":SecurityTokenReference/" + XmlPrefix.WsSecurity + ":KeyIdentifier";
			var keyIdentifier = encryptedKey.SelectSingleNode(xPath, xmlNamespaceManager);

			var valueTypeAttribute = keyIdentifier.Attributes["ValueType"];
			if (valueTypeAttribute == null)
			{
				throw new Exception("ValueType attribute not defined.");
			}
			if (valueTypeAttribute.Value != XmlNamespace.X509TokenProfile + "#X509SubjectKeyIdentifier")
			{
				throw new Exception("ValueType attribute has not the expected value.");
			}

			var encodingTypeAttribute = keyIdentifier.Attributes["EncodingType"];
			if (encodingTypeAttribute == null)
			{
				throw new Exception("EncodingType not defined.");
			}
			if (encodingTypeAttribute.Value != XmlNamespace.WsSoapMessageSecurity + "#Base64Binary")
			{
				throw new Exception("EncodingType attribute has not the expected value.");
			}

			// A second node, such as whitespace or a comment beside the text, makes the count
			// differ from 1 and fails.
			if (keyIdentifier.ChildNodes.Count != 1)
			{
				throw new Exception("Subject key identifier is not defined.");
			}
			var keyIdentifierValue = keyIdentifier.FirstChild.Value;
			var encodedSubjectKeyId = GetEncodedSubjectKeyId(certificate);
			// A match shows the session key was encrypted for this certificate, which must also
			// hold the private key used next.
			if (keyIdentifierValue != encodedSubjectKeyId)
			{
				throw new Exception("Subject key identifier has not the expected value.");
			}
		}

		/// <summary>
		/// Takes the document by ref because the Mono branch replaces it with a reparsed copy;
		/// callers must keep using their variable after the call.
		/// </summary>
		public static void Sign(ref XmlDocument xmlMessage, X509Certificate2 certificate)
		{
			var xmlNamespaceManager = CreateXmlNamespaceManager(xmlMessage);
			// The Security header must exist before the Timestamp and token are appended into it.
			CreateSecurityNodeIdNotDefined(xmlMessage, xmlNamespaceManager);

			string timestampId, binarySecurityTokenId, bodyId;
			PrepareMessageForSignature(xmlMessage, certificate, xmlNamespaceManager, out timestampId, out binarySecurityTokenId, out bodyId);

			// Required for Mono to calculate the reference transform outputs (messes with the references!)
			if (Tools.IsMono())
			{
				SerializeAndDeserialize(ref xmlMessage);
				// A namespace manager is tied to its document's NameTable, so the new document
				// needs a new one.
				xmlNamespaceManager = CreateXmlNamespaceManager(xmlMessage);
			}

			SignMessageBody(xmlMessage, certificate, xmlNamespaceManager, timestampId, binarySecurityTokenId, bodyId);
		}

		static void PrepareMessageForSignature(XmlDocument xmlMessage, X509Certificate2 certificate, XmlNamespaceManager xmlNamespaceManager, out string timestampId, out string binarySecurityTokenId, out string bodyId)
		{
			timestampId = CreateAndAppendTimestamp(xmlMessage, xmlNamespaceManager);

			binarySecurityTokenId = CreateAndAppendBinarySecurityToken(xmlMessage, certificate, xmlNamespaceManager);

			bodyId = AppendIdToBody(xmlMessage, xmlNamespaceManager);
		}

		static void SignMessageBody(XmlDocument xmlMessage, X509Certificate2 certificate, XmlNamespaceManager xmlNamespaceManager, string timestampId, string binarySecurityTokenId, string bodyId)
		{
			var signedXml = new CustomIdSignedXml(xmlMessage)
			{
				SigningKey = certificate.PrivateKey
			};
			// RSA-SHA1 signs the SignedInfo, and exclusive canonicalization is applied to it
			// before signing.
			signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
			signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#";

			// KeyInfo points at the BinarySecurityToken by its id with ValueType X509v3, so the
			// signature names the certificate carried in the header.
			var securityTokenReference = CreateSecurityTokenReferenceNodeForCertificate(xmlMessage, binarySecurityTokenId);
			var securityTokenIdKeyInfo = new SecurityTools.KeyInfoNode(securityTokenReference);
			signedXml.KeyInfo.AddClause(securityTokenIdKeyInfo);

			var timestampReference = new SecurityTools.Reference
			{
				Uri = "#" + timestampId
			};
			// Each reference is a same-document URI, "#" plus the wsu:Id set in
			// PrepareMessageForSignature.
			signedXml.AddReference(timestampReference);

			var bodyReference = new SecurityTools.Reference
			{
				Uri = "#" + bodyId
			};
			signedXml.AddReference(bodyReference);

			// Digests reflect the Timestamp and Body as they are now, so changing either
			// afterwards makes CheckSignature fail.
			signedXml.ComputeSignature();

			var signature = xmlMessage.ImportNode(signedXml.GetXml(), true);
			var xmlElementSecurity = GetSecurityNode(xmlMessage, xmlNamespaceManager);
			// Appending places the Signature after the Timestamp and BinarySecurityToken created
			// earlier.
			xmlElementSecurity.AppendChild(signature);
		}


		public static void CheckSignature(this XmlDocument xmlMessage, X509Certificate2 certificate)
		{
			var xmlNamespaceManager = CreateXmlNamespaceManager(xmlMessage);
			var xmlElement = GetSecurityNode(xmlMessage, xmlNamespaceManager);
			var str = XmlPrefix.DigitalSignature + ":Signature";
			var signature = xmlElement.SelectSingleNode(str, xmlNamespaceManager);

			var signedXml = new CustomIdSignedXml(xmlMessage);
			signedXml.LoadXml((XmlElement)signature);
			// Verification uses the caller-supplied certificate's public key; the
			// BinarySecurityToken in the header takes no part here.
			var valid = signedXml.CheckSignature(certificate.PublicKey.Key);
			if (!valid)
			{
				throw new Exception("Invalid signature");
			}

			var body = GetBodyNode(xmlMessage, xmlNamespaceManager);
			// A valid signature alone is not enough: Body and Timestamp must each be among its
			// references.
			CheckSignedReference(xmlMessage, signedXml, body, "Body");
			var timestamp = xmlElement.SelectSingleNode(XmlPrefix.WsUtility + ":Timestamp", xmlNamespaceManager) as XmlElement;
			CheckSignedReference(xmlMessage, signedXml, timestamp, "Timestamp");
			var expires = timestamp.SelectSingleNode(XmlPrefix.WsUtility + ":Expires", xmlNamespaceManager);
			// Expires is read as UTC and compared with the current UTC time; a missing Expires
			// skips the check, and Created is not read.
			if (expires != null && XmlConvert.ToDateTime(expires.InnerText, XmlDateTimeSerializationMode.Utc) < DateTime.UtcNow)
			{
				throw new Exception("Timestamp has expired.");
			}

			// The Security header is removed only after every check has passed; on failure an
			// exception leaves it in place.
			xmlElement.ParentNode.RemoveChild(xmlElement);
		}

		/// <summary>
		/// Requires three things: a non-empty wsu:Id, a reference whose URI is "#" plus that id,
		/// and GetIdElement resolving the id to this exact element, so another element with the
		/// same id does not count. Example: a Body with wsu:Id "Body-x" needs a reference
		/// "#Body-x".
		/// </summary>
		static void CheckSignedReference(XmlDocument xmlMessage, SecurityTools.SignedXml signedXml, XmlElement element, string name)
		{
			if (element == null)
			{
				throw new Exception(name + " not found.");
			}
			var id = element.GetAttribute("Id", XmlNamespace.WsUtility);
			if (string.IsNullOrEmpty(id)
				|| !signedXml.SignedInfo.References.Cast<SecurityTools.Reference>().Any(r => r.Uri == "#" + id)
				|| signedXml.GetIdElement(xmlMessage, id) != element)
			{
				throw new Exception(name + " is not covered by the signature.");
			}
		}

		static string CreateAndAppendTimestamp(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			var id = GenerateId("Timestamp");
			// DateTime.Now has Local kind, so RoundtripKind writes both times with the local
			// offset; CheckSignature's UTC parse converts them back.
			DateTime created = DateTime.Now;

			var xmlElementSecurity = GetSecurityNode(xmlMessage, xmlNamespaceManager);
			var xmlElementTimestamp = xmlMessage.CreateElement(XmlPrefix.WsUtility, "Timestamp", XmlNamespace.WsUtility);
			xmlElementSecurity.AppendChild(xmlElementTimestamp);
			var xmlAttributeId = xmlMessage.CreateAttribute(XmlPrefix.WsUtility, "Id", XmlNamespace.WsUtility);
			xmlAttributeId.Value = id;
			xmlElementTimestamp.Attributes.Append(xmlAttributeId);

			var xmlElementCreated = xmlMessage.CreateElement(XmlPrefix.WsUtility, "Created", XmlNamespace.WsUtility);
			string createdString = XmlConvert.ToString(created, XmlDateTimeSerializationMode.RoundtripKind);
			XmlText xmlTextCreated = xmlMessage.CreateTextNode(createdString);
			xmlElementCreated.AppendChild(xmlTextCreated);
			xmlElementTimestamp.AppendChild(xmlElementCreated);

			var xmlElementExpires = xmlMessage.CreateElement(XmlPrefix.WsUtility, "Expires", XmlNamespace.WsUtility);
			// Expires is Created plus 30 minutes, the lifetime CheckSignature enforces.
			var expires = created.AddMinutes(30);
			string expiresString = XmlConvert.ToString(expires, XmlDateTimeSerializationMode.RoundtripKind);
			XmlText xmlTextExpires = xmlMessage.CreateTextNode(expiresString);
			xmlElementExpires.AppendChild(xmlTextExpires);
			xmlElementTimestamp.AppendChild(xmlElementExpires);

			return id;
		}

		static string CreateAndAppendBinarySecurityToken(XmlDocument xmlMessage, X509Certificate2 certificate, XmlNamespaceManager xmlNamespaceManager)
		{
			var id = GenerateId("BST");

			var xmlElementSecurity = GetSecurityNode(xmlMessage, xmlNamespaceManager);
			
			var xmlElementBinarySecurityToken = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "BinarySecurityToken", XmlNamespace.WsSecurity);
			xmlElementSecurity.AppendChild(xmlElementBinarySecurityToken);
			
			var xmlAttributeValueType = xmlMessage.CreateAttribute("ValueType");
			xmlAttributeValueType.Value = XmlNamespace.X509TokenProfile + "#X509v3";
			xmlElementBinarySecurityToken.Attributes.Append(xmlAttributeValueType);
			var xmlAttributeEncodingType = xmlMessage.CreateAttribute("EncodingType");
			xmlAttributeEncodingType.Value = XmlNamespace.WsSoapMessageSecurity + "#Base64Binary";
			xmlElementBinarySecurityToken.Attributes.Append(xmlAttributeEncodingType);
			var xmlAttributeId = xmlMessage.CreateAttribute(XmlPrefix.WsUtility, "Id", XmlNamespace.WsUtility);
			xmlAttributeId.Value = id;
			xmlElementBinarySecurityToken.Attributes.Append(xmlAttributeId);

			// X509ContentType.Cert exports only the DER certificate, without the private key, and
			// it is embedded as Base64 text.
			var certificateData = certificate.Export(X509ContentType.Cert);
			string certificateString = Convert.ToBase64String(certificateData);
			XmlText xmlText = xmlMessage.CreateTextNode(certificateString);
			xmlElementBinarySecurityToken.AppendChild(xmlText);

			return id;
		}

		static string AppendIdToBody(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			var id = GenerateId("Body");

			var xmlElementBody = GetBodyNode(xmlMessage, xmlNamespaceManager);
			var xmlAttributeId = xmlMessage.CreateAttribute(XmlPrefix.WsUtility, "Id", XmlNamespace.WsUtility);
			xmlAttributeId.Value = id;
			// If Body already carries a wsu:Id, Append replaces that attribute, so re-signing
			// overwrites the old id.
			xmlElementBody.Attributes.Append(xmlAttributeId);

			return id;
		}

		/// <summary>
		/// Refers to the EncryptedKey by "#" plus its id; GetSessionKeyId reads this URI back.
		/// </summary>
		static XmlElement CreateSecurityTokenReferenceNodeForSessionKey(XmlDocument xmlMessage, string id)
		{
			var securityTokenReference = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "SecurityTokenReference", XmlNamespace.WsSecurity);
			var referenceNode = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "Reference", XmlNamespace.WsSecurity);
			securityTokenReference.AppendChild(referenceNode);
			var uriAttribute = xmlMessage.CreateAttribute("URI");
			uriAttribute.Value = "#" + id;
			referenceNode.Attributes.Append(uriAttribute);
			return securityTokenReference;
		}
		
		/// <summary>
		/// Same shape as the session key reference, plus ValueType X509v3 to mark the target as the
		/// BinarySecurityToken.
		/// </summary>
		static XmlElement CreateSecurityTokenReferenceNodeForCertificate(XmlDocument xmlMessage, string id)
		{
			var securityTokenReference = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "SecurityTokenReference", XmlNamespace.WsSecurity);
			var referenceNode = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "Reference", XmlNamespace.WsSecurity);
			securityTokenReference.AppendChild(referenceNode);
			var uriAttribute = xmlMessage.CreateAttribute("URI");
			uriAttribute.Value = "#" + id;
			referenceNode.Attributes.Append(uriAttribute);
			var valueTypeAttribute = xmlMessage.CreateAttribute("ValueType");
			valueTypeAttribute.Value = XmlNamespace.X509TokenProfile + "#X509v3";
			referenceNode.Attributes.Append(valueTypeAttribute);
			return securityTokenReference;
		}

		static void SerializeAndDeserialize(ref XmlDocument xmlDocument)
		{
			var stream = new MemoryStream();
			var xmlWriter = XmlWriter.Create(stream);
			// The writer is not disposed, so Flush is what pushes the buffered output into the
			// stream before the rewind.
			xmlDocument.Save(xmlWriter);
			xmlWriter.Flush();
			// Without the rewind, Load would start reading at the end of the stream.
			stream.Position = 0;

			// Assigning the ref parameter replaces the caller's document; PreserveWhitespace keeps
			// the reloaded text node for node.
			xmlDocument = new XmlDocument
			{
				PreserveWhitespace = true
			};
			xmlDocument.Load(stream);
		}

		/// <summary>
		/// XPath prefixes are bound here, independently of the prefixes the document itself uses; a
		/// document writing "soap:" for the envelope namespace still matches "soapenv:" queries.
		/// </summary>
		static XmlNamespaceManager CreateXmlNamespaceManager(XmlDocument xmlMessage)
		{
			var nameTable = xmlMessage.NameTable;
			var xmlNamespaceManager = new XmlNamespaceManager(nameTable);
			xmlNamespaceManager.AddNamespace(XmlPrefix.DigitalSignature, XmlNamespace.DigitalSignature);
			xmlNamespaceManager.AddNamespace(XmlPrefix.SoapEnvelope, XmlNamespace.SoapEnvelope);
			xmlNamespaceManager.AddNamespace(XmlPrefix.WsSecurity, XmlNamespace.WsSecurity);
			xmlNamespaceManager.AddNamespace(XmlPrefix.WsUtility, XmlNamespace.WsUtility);
			xmlNamespaceManager.AddNamespace(XmlPrefix.XmlEncoding, XmlNamespace.XmlEncoding);
			return xmlNamespaceManager;
		}

		static XmlElement GetEnvelope(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			// Returns null unless the root is an Envelope, and callers dereference the result, so
			// a wrapped message is a precondition.
			var xPath = "/" + XmlPrefix.SoapEnvelope + ":Envelope";
			var envelope = xmlMessage.SelectSingleNode(xPath, xmlNamespaceManager);
			return (XmlElement)envelope;
		}

		static XmlElement GetHeader(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			var xmlElementEnvelope = GetEnvelope(xmlMessage, xmlNamespaceManager);
			var headerXPath = XmlPrefix.SoapEnvelope + ":Header";
			// Null when the envelope has no Header, and the Security lookup and creation
			// dereference it.
			var header = xmlElementEnvelope.SelectSingleNode(headerXPath, xmlNamespaceManager);
			return (XmlElement)header;
		}

		static XmlElement GetSecurityNode(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			var xmlElementHeader = GetHeader(xmlMessage, xmlNamespaceManager);
			var xmlElementSecurityXPath = XmlPrefix.WsSecurity + ":Security";
			// Returns null when there is no Security element, which CreateSecurityNodeIdNotDefined
			// relies on to decide whether to create one.
			var xmlElementSecurity = xmlElementHeader.SelectSingleNode(xmlElementSecurityXPath, xmlNamespaceManager);
			return (XmlElement)xmlElementSecurity;
		}

		static XmlElement GetBodyNode(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			var xmlElementEnvelope = GetEnvelope(xmlMessage, xmlNamespaceManager);
			var bodyXPath = XmlPrefix.SoapEnvelope + ":Body";
			var bodyNode = xmlElementEnvelope.SelectSingleNode(bodyXPath, xmlNamespaceManager);
			return (XmlElement)bodyNode;
		}

		static XmlElement GetEncryptedDataNode(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			var bodyNode = GetBodyNode(xmlMessage, xmlNamespaceManager);
			var encryptedDataXPath = XmlPrefix.XmlEncoding + ":EncryptedData";
			// Only a direct child of Body is found, which is where EncryptBody puts it.
			var encryptedDataNode = bodyNode.SelectSingleNode(encryptedDataXPath, xmlNamespaceManager);
			return (XmlElement)encryptedDataNode;
		}

		static XmlElement GetSessionKeyNode(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager, string sessionKeyId)
		{
			var xmlElementSecurity = GetSecurityNode(xmlMessage, xmlNamespaceManager);
			// Matches the unqualified Id that EncryptedKey.GetXml writes; the id is embedded
			// inside quotes.
			var encryptedKeyXPath = XmlPrefix.XmlEncoding + ":EncryptedKey[@Id='" + sessionKeyId + "']";
			var sessionKeyNode = xmlElementSecurity.SelectSingleNode(encryptedKeyXPath, xmlNamespaceManager);
			return (XmlElement)sessionKeyNode;
		}

		/// <summary>
		/// Creates the Security element only when it is missing, so repeated calls, for example
		/// Sign after Encrypt, reuse one element; existing callers ignore the return value.
		/// </summary>
		static XmlElement CreateSecurityNodeIdNotDefined(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			var xmlElementSecurity = GetSecurityNode(xmlMessage, xmlNamespaceManager);
			
			if (xmlElementSecurity == null)
			{
				xmlElementSecurity = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "Security", XmlNamespace.WsSecurity);
				var xmlElementHeader = GetHeader(xmlMessage, xmlNamespaceManager);
				xmlElementHeader.AppendChild(xmlElementSecurity);
				// The "s" prefix differs from soapenv, but it is bound to the same envelope
				// namespace, so the attribute is still read as mustUnderstand="1".
				var xmlAttribute = xmlMessage.CreateAttribute("s", "mustUnderstand", XmlNamespace.SoapEnvelope);
				xmlAttribute.Value = "1";
				xmlElementSecurity.Attributes.Append(xmlAttribute);
			}

			return xmlElementSecurity;
		}

		static string GenerateId(string prefix)
		{
			// Yields the prefix, a hyphen and a 36-character GUID, for example "BST-" plus a GUID,
			// so ids stay unique within a message and begin with a letter.
			return prefix + "-" + Guid.NewGuid();
		}

		static void RemoveAllChildren(XmlElement xmlElement)
		{
			var child = xmlElement.FirstChild;
			while (child != null)
			{
				// The next sibling is saved before removal because a detached node no longer has a
				// sibling.
				var secondNode = child.NextSibling;
				xmlElement.RemoveChild(child);
				child = secondNode;
			}
		}
		
		/// <summary>
		/// These prefixes are used both in XPath queries and for the elements and attributes
		/// created here.
		/// </summary>
		static class XmlPrefix
		{
			public static readonly string SoapEnvelope = "soapenv";
			public static readonly string DigitalSignature = "ds";
			public static readonly string XmlEncoding = "e";
			public static readonly string WsUtility = "wsu";
			public static readonly string WsSecurity = "wsse";
		}

		static class XmlNamespace
		{
			public static readonly string SoapEnvelope = "http://schemas.xmlsoap.org/soap/envelope/";
			public static readonly string DigitalSignature = "http://www.w3.org/2000/09/xmldsig#";
			public static readonly string XmlEncoding = "http://www.w3.org/2001/04/xmlenc#";
			public static readonly string WsUtility = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
			public static readonly string WsSecurity = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
			public static readonly string WsSoapMessageSecurity = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0";
			public static readonly string X509TokenProfile = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0";
		}

		static class XmlConstant
		{
			/// <summary>
			/// Used as the key for the extension lookup in GetEncodedSubjectKeyId.
			/// </summary>
			public static readonly string SubjectKeyIdOid = "2.5.29.14";
		}
	}
}
