/*
 * Wraps XML payloads in SOAP 1.1 envelopes and applies WS-Security to them. Encryption puts the
 * Body content under a fresh AES-256 session key and RSA-encrypts that key to a certificate.
 * Decryption reverses this, and signing covers a new Timestamp and the Body with the certificate's
 * private key. Each public method builds its own namespace manager and reaches Envelope, Header,
 * wsse:Security and Body through the chain of Get* lookups. The Security header is created on
 * demand, and everything is changed inside the given XmlDocument, except that Sign may hand back a
 * new document through its ref parameter. A bare payload needs AddSoapHeaderAndBody before Encrypt
 * or Sign, because both look up the Header and Body.
 */
namespace Quanotra.Brirelio.ToolBox
{
	using System;
	using System.IO;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;
	using System.Security.Cryptography.Xml;
	using System.Xml;
	using System.Xml.Linq;

	using Quanotra.Library;


	/// <summary>
	/// Holds no instance state. The only field is the read-only DefaultExpirationDelay, so all
	/// working state lives in the XmlDocument each caller passes in.
	/// </summary>
	public static class SoapHelper
	{
		/// <summary>
		/// Returns true only when the text parses as XML and its root element is in the SOAP
		/// envelope namespace. The root's local name is not checked, so any element in that
		/// namespace passes. Null, empty and malformed input return false instead of throwing.
		/// </summary>
		public static bool IsSoap(string message)
		{
			if (message == null)
			{
				return false;
			}

			// A null resolver stops the parser from fetching any external DTD or entity that the
			// text refers to while it loads.
			var xmlMessage = new XmlDocument
			{
				XmlResolver = null
			};

			try
			{
				xmlMessage.LoadXml(message);
			}
			catch (XmlException)
			{
				return false;
			}

			if (xmlMessage.DocumentElement.NamespaceURI != XmlNamespace.SoapEnvelope)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Gives the document the shape Envelope(Header, Body(old root)), leaving the Header empty
		/// for later Security elements. The document must already have a root element. Other
		/// top-level nodes, such as an XML declaration, stay where they were.
		/// </summary>
		public static void AddSoapHeaderAndBody(XmlDocument xmlMessage)
		{
			var soapEnvelope = xmlMessage.CreateElement(XmlPrefix.SoapEnvelope, "Envelope", XmlNamespace.SoapEnvelope);
			var soapHeader = xmlMessage.CreateElement(XmlPrefix.SoapEnvelope, "Header", XmlNamespace.SoapEnvelope);
			var soapBody = xmlMessage.CreateElement(XmlPrefix.SoapEnvelope, "Body", XmlNamespace.SoapEnvelope);

			var rootNode = xmlMessage.DocumentElement;

			// An XmlDocument allows only one document element, so the old root must be detached
			// before the envelope is appended, or AppendChild would throw.
			xmlMessage.RemoveChild(rootNode);

			xmlMessage.AppendChild(soapEnvelope);

			soapEnvelope.AppendChild(soapHeader);
			soapEnvelope.AppendChild(soapBody);
			soapBody.AppendChild(rootNode);
		}

		/// <summary>
		/// Reverses AddSoapHeaderAndBody by promoting the first child node of Body to document root
		/// and discarding the whole Envelope, Header included. Only that first child survives, and
		/// it must be an element, because a document cannot take text or whitespace as its root.
		/// </summary>
		public static void RemoveSoapHeaderAndBody(XmlDocument xmlMessage)
		{
			XmlNamespaceManager xmlNamespaceManager = CreateXmlNamespaceManager(xmlMessage);

			XmlElement bodyNode = GetBodyNode(xmlMessage, xmlNamespaceManager);
			// The reference is kept before the envelope is removed; AppendChild then moves the
			// node out of the detached Body.
			XmlNode xmlMessageRootElement = bodyNode.ChildNodes[0];

			xmlMessage.RemoveChild(xmlMessage.DocumentElement);
			xmlMessage.AppendChild(xmlMessageRootElement);
		}

		/// <summary>
		/// Both ids are GUID-based and link the two halves: EncryptedData points to the key through
		/// the session key id, and EncryptedKey lists the data id. The Security header must exist
		/// before EncryptSessionKey prepends into it. The body is encrypted before the key, and the
		/// session key is disposed once both steps have used it.
		/// </summary>
		public static void Encrypt(XmlDocument xmlMessage, X509Certificate2 certificate)
		{
			XmlNamespaceManager xmlNamespaceManager = CreateXmlNamespaceManager(xmlMessage);

			string encryptedDataId = GenerateId("ED");
			string sessionKeyId = GenerateId("SK");

			using (var sessionKey = new RijndaelManaged())
			{
				// With the default 128-bit block size, a 256-bit key makes this AES-256, which
				// matches the aes256-cbc URI written here and demanded later by DecryptBody.
				// Setting KeySize discards any earlier key, so a random one is generated when the
				// key is first read.
				sessionKey.KeySize = 256;

				CreateSecurityNodeIdNotDefined(xmlMessage, xmlNamespaceManager);
				EncryptBody(xmlMessage, xmlNamespaceManager, sessionKey, encryptedDataId, sessionKeyId);
				EncryptSessionKey(xmlMessage, certificate, xmlNamespaceManager, sessionKey, encryptedDataId, sessionKeyId);
			}
		}

		/// <summary>
		/// Locates EncryptedData in Body and the session key id it points to, then finds the
		/// EncryptedKey with that id and checks it before RSA-decrypting the key. The Body is then
		/// decrypted in place. Throws EncryptionException when the Body holds no EncryptedData. The
		/// EncryptedKey node is removed, but the Security header stays.
		/// </summary>
		public static void Decrypt(XmlDocument xmlMessage, X509Certificate2 certificate)
		{
			XmlNamespaceManager xmlNamespaceManager = CreateXmlNamespaceManager(xmlMessage);

			string encryptedDataId = GetEncryptedDataId(xmlMessage, xmlNamespaceManager);
			string sessionKeyId = GetSessionKeyId(xmlMessage, xmlNamespaceManager);

			byte[] sessionKey = DecryptSessionKey(xmlMessage, xmlNamespaceManager, certificate, encryptedDataId, sessionKeyId);

			DecryptBody(xmlMessage, xmlNamespaceManager, sessionKey);
		}

		/// <summary>
		/// The document is passed by ref because the Mono branch replaces it, so callers must keep
		/// using the variable after the call. With no delay given, the timestamp expires after
		/// DefaultExpirationDelay (30 minutes). The signature is computed last, so its digests
		/// cover the finished Timestamp and the Body carrying its new wsu:Id.
		/// </summary>
		public static void Sign(ref XmlDocument xmlMessage, X509Certificate2 certificate, TimeSpan? expirationDelay = null)
		{
			XmlNamespaceManager xmlNamespaceManager = CreateXmlNamespaceManager(xmlMessage);

			CreateSecurityNodeIdNotDefined(xmlMessage, xmlNamespaceManager);

			string timestampId;
			string binarySecurityTokenId;
			string bodyId;

			PrepareMessageForSignature(xmlMessage, certificate, xmlNamespaceManager, expirationDelay ?? DefaultExpirationDelay, out timestampId, out binarySecurityTokenId, out bodyId);

			if (Runtime.IsMono())
			{
				// HACK: On MONO, signature is unverifiable if not doing the following.
				// Serialize the xmlMessage and recreate it a new instance to avoid
				// signature errors. This is a ugly but working hack.

				SerializeAndDeserialize(ref xmlMessage);
				// The old manager is tied to the previous document's NameTable, so a new one is
				// built for the reloaded document.
				xmlNamespaceManager = CreateXmlNamespaceManager(xmlMessage);
			}

			SignMessageBody(xmlMessage, certificate, xmlNamespaceManager, timestampId, binarySecurityTokenId, bodyId);
		}

		/// <summary>
		/// Checks run in this order: Security header present, ds:Signature present, cryptographic
		/// validity against the caller's certificate (not the embedded BinarySecurityToken), Body
		/// and Timestamp both referenced, then expiry. Each failure throws SignatureException. On
		/// success the whole Security header is removed. Decrypt needs that header to find the
		/// EncryptedKey, so for a message that is both signed and encrypted, Decrypt must run
		/// before this method.
		/// </summary>
		public static void CheckSignature(XmlDocument xmlMessage, X509Certificate2 certificate)
		{
			XmlNamespaceManager xmlNamespaceManager = CreateXmlNamespaceManager(xmlMessage);

			var securityNode = GetSecurityNode(xmlMessage, xmlNamespaceManager);

			if (securityNode == null)
			{
				throw new SignatureException(SignatureException.Reasons.Missing, "Missing security information");
			}

			string signatureSelectionPath = "ds:Signature";
			XmlNode signatureNode = securityNode.SelectSingleNode(signatureSelectionPath, xmlNamespaceManager);

			if (signatureNode == null)
			{
				throw new SignatureException(SignatureException.Reasons.Missing, "Missing signature");
			}

			var signedXml = new CustomIdSignedXml(xmlMessage);
			signedXml.LoadXml((XmlElement) signatureNode);

			// The verifying key comes from the certificate argument, so the check proves the
			// signer holds that certificate's private key.
			bool signatureIsValid = signedXml.CheckSignature(certificate.PublicKey.Key);

			if (! signatureIsValid)
			{
				throw new SignatureException(SignatureException.Reasons.Tampered, "Invalid signature");
			}

			XmlElement bodyNode = GetBodyNode(xmlMessage, xmlNamespaceManager);
			var timestampNode = (XmlElement) securityNode.SelectSingleNode("wsu:Timestamp", xmlNamespaceManager);

			// A valid signature proves only that whatever the references point to was signed. This
			// step requires that those references resolve to the very Body and Timestamp the
			// message uses, so signed content moved elsewhere in the document is rejected.
			if (bodyNode == null || timestampNode == null || ! IsSignedElement(signedXml, xmlMessage, bodyNode) || ! IsSignedElement(signedXml, xmlMessage, timestampNode))
			{
				throw new SignatureException(SignatureException.Reasons.Tampered, "Signed content does not match message");
			}

			XmlNode expiresNode = timestampNode.SelectSingleNode("wsu:Expires", xmlNamespaceManager);

			// Expires is read as UTC, so a local time with an offset written by
			// CreateAndAppendTimestamp compares correctly. A Timestamp without Expires skips this
			// check, and Created is never checked.
			if (expiresNode != null && XmlConvert.ToDateTime(expiresNode.InnerText, XmlDateTimeSerializationMode.Utc) < DateTime.UtcNow)
			{
				throw new SignatureException(SignatureException.Reasons.Tampered, "Expired timestamp");
			}

			// Its parent is the Header, which stays in the message, now without the Security
			// element.
			securityNode.ParentNode.RemoveChild(securityNode);
		}

		/// <summary>
		/// True only when the element has a non-empty wsu:Id, the signature's own id lookup
		/// resolves that id to this same element object, and a SignedInfo reference uses "#" plus
		/// that id. GetAttribute returns an empty string for a missing attribute, which ends the
		/// check as false.
		/// </summary>
		private static bool IsSignedElement(SignedXml signedXml, XmlDocument xmlMessage, XmlElement element)
		{
			string id = element.GetAttribute("Id", XmlNamespace.WsUtility);

			if (id.Length == 0 || signedXml.GetIdElement(xmlMessage, id) != element)
			{
				return false;
			}

			foreach (Reference reference in signedXml.SignedInfo.References)
			{
				if (reference.Uri == "#" + id)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the inner XML of the node selected by faultPart relative to faultNode, or an
		/// empty string when nothing matches. No namespace manager is passed, so faultPart cannot
		/// use prefixes.
		/// </summary>
		private static string GetSoapFaultPart(XmlNode faultNode, string faultPart)
		{
			XmlNode detailNode = faultNode.SelectSingleNode(faultPart);

			if (detailNode == null)
			{
				return "";
			}

			return detailNode.InnerXml;
		}

		/// <summary>
		/// Encrypting with content set to true covers only the children of Body, so the Body
		/// element stays in clear text and Decrypt can still find it; the Content type records
		/// this. EncryptedXml places the IV in front of the cipher value, and DecryptData reads it
		/// back. KeyInfo points to the EncryptedKey through a "#SK-..." reference, which
		/// GetSessionKeyId later reads.
		/// </summary>
		private static void EncryptBody(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager, RijndaelManaged sessionKey, string encryptedDataId, string sessionKeyId)
		{
			XmlElement bodyNode = GetBodyNode(xmlMessage, xmlNamespaceManager);

			var encryptedXml = new EncryptedXml(xmlMessage);

			var encryptedData = new EncryptedData
			{
				CipherData = new CipherData(encryptedXml.EncryptData(bodyNode, sessionKey, content: true)),
				EncryptionMethod = new EncryptionMethod(XmlNamespace.XmlEncoding + "aes256-cbc"),
				Id = encryptedDataId,
				Type = XmlNamespace.XmlEncoding + "Content",
			};

			XmlElement subjectKeyIdentifierNode = CreateSecurityTokenReferenceNodeForSessionKey(xmlMessage, sessionKeyId);
			var subjectKeyId = new KeyInfoNode(subjectKeyIdentifierNode);

			encryptedData.KeyInfo.AddClause(subjectKeyId);

			// GetXml builds the element outside this document, so it has to be imported before it
			// can be appended.
			XmlNode encryptedDataNode = xmlMessage.ImportNode(encryptedData.GetXml(), deep: true);

			// The plaintext children are removed before the encrypted form is appended, so only
			// EncryptedData remains in Body.
			RemoveAllChildren(bodyNode);

			bodyNode.AppendChild(encryptedDataNode);
		}

		/// <summary>
		/// PKCS#1 v1.5 padding (useOAEP false) matches the rsa-1_5 URI written here. The cast needs
		/// the certificate's public key to be an RSACryptoServiceProvider, and any other key type
		/// throws InvalidCastException. KeyInfo names the certificate by subject key identifier,
		/// and ReferenceList ties the key to the EncryptedData id.
		/// </summary>
		private static void EncryptSessionKey(XmlDocument xmlMessage, X509Certificate2 certificate, XmlNamespaceManager xmlNamespaceManager, RijndaelManaged sessionKey, string encryptedDataId, string sessionKeyId)
		{
			var key = (RSACryptoServiceProvider) certificate.PublicKey.Key;

			var encryptedKey = new EncryptedKey
			{
				CipherData = new CipherData(EncryptedXml.EncryptKey(sessionKey.Key, key, useOAEP: false)),
				EncryptionMethod = new EncryptionMethod(XmlNamespace.XmlEncoding + "rsa-1_5"),
				Id = sessionKeyId,
			};

			XmlElement certificateNode = CreateSecurityTokenReferenceNode(xmlMessage, certificate);
			var certificateReference = new KeyInfoNode(certificateNode);

			encryptedKey.KeyInfo.AddClause(certificateReference);

			var dataReference = new DataReference
			{
				Uri = "#" + encryptedDataId,
			};

			encryptedKey.ReferenceList.Add(dataReference);

			XmlNode encryptedKeyNode = xmlMessage.ImportNode(encryptedKey.GetXml(), deep: true);

			XmlElement securityNode = GetSecurityNode(xmlMessage, xmlNamespaceManager);

			// Prepending puts EncryptedKey ahead of any Timestamp, token or Signature already in
			// the Security header.
			securityNode.PrependChild(encryptedKeyNode);
		}

		/// <summary>
		/// CheckEncryptionCertificate demands exactly these ValueType and EncodingType values and a
		/// single text child, so the two methods must change together.
		/// </summary>
		private static XmlElement CreateSecurityTokenReferenceNode(XmlDocument xmlMessage, X509Certificate2 certificate)
		{
			// Create a SecurityTokenReference node
			// <wsse:SecurityTokenReference>
			XmlElement securityTokenNode = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "SecurityTokenReference", XmlNamespace.WsSecurity);

			// Create a KeyIdentifier node
			// <wsse:KeyIdentifier
			XmlElement keyIdentifierNode = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "KeyIdentifier", XmlNamespace.WsSecurity);

			// Append the KeyIdentifier node to the SecurityTokenReference node
			securityTokenNode.AppendChild(keyIdentifierNode);

			// Create a ValueType attribute
			//   ValueType="..."
			XmlAttribute valueTypeAttribute = xmlMessage.CreateAttribute("ValueType");
			valueTypeAttribute.Value = XmlNamespace.X509TokenProfile + "#X509SubjectKeyIdentifier";

			// Append the ValueType attribute to the KeyIdentifier node
			keyIdentifierNode.Attributes.Append(valueTypeAttribute);

			// Create an EncodingType attribute
			//   EncodingType="..."
			XmlAttribute encodingTypeAttribute = xmlMessage.CreateAttribute("EncodingType");
			encodingTypeAttribute.Value = XmlNamespace.WsSoapMessageSecurity + "#Base64Binary";

			// Append the EncodingType attribute to the KeyIdentifier node
			keyIdentifierNode.Attributes.Append(encodingTypeAttribute);

			// Get Subject key identifier with removing the two first bytes
			string subjectKeyIdentifier = GetEncodedSubjectKeyId(certificate);

			// Create a text node, the content of the KeyIdentifier node
			XmlText subjectKeyIdentifierNode = xmlMessage.CreateTextNode(subjectKeyIdentifier);

			// Append the content to the KeyIdentifier node
			keyIdentifierNode.AppendChild(subjectKeyIdentifierNode);

			return securityTokenNode;
		}

		/// <summary>
		/// Uses the certificate's Subject Key Identifier extension when it has one. Otherwise it
		/// computes an identifier from the public key, so encryption and decryption derive the same
		/// value either way.
		/// </summary>
		private static string GetEncodedSubjectKeyId(X509Certificate2 certificate)
		{
			string oid = XmlConstant.SubjectKeyIdOid;
			X509ExtensionCollection extensions = certificate.Extensions;
			var certificateExtension = (X509SubjectKeyIdentifierExtension) extensions[oid];

			if (certificateExtension == null)
			{
				certificateExtension = new X509SubjectKeyIdentifierExtension(certificate.PublicKey, critical: false);
			}

			byte[] rawData = certificateExtension.RawData;

			// RawData is the DER OCTET STRING holding the identifier, and its first two bytes are
			// the tag and a short-form length. For a 20-byte identifier, 22 raw bytes become 20,
			// which encode to 28 Base64 characters.
			int startIndex = 2;
			int length = rawData.Length - startIndex;

			return Convert.ToBase64String(rawData, startIndex, length);
		}

		/// <summary>
		/// Needs EncryptedData as a direct child of Body, and that element must carry an unprefixed
		/// Id attribute.
		/// </summary>
		private static string GetEncryptedDataId(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			XmlElement encryptedDataNode = GetEncryptedDataNode(xmlMessage, xmlNamespaceManager);

			if (encryptedDataNode == null)
			{
				throw new EncryptionException("Message should be encrypted");
			}

			XmlAttribute idAttribute = encryptedDataNode.Attributes["Id"];

			return idAttribute.Value;
		}

		/// <summary>
		/// The reference URI carries a leading '#', which Substring(1) strips, so "#SK-..." yields
		/// the bare "SK-..." id matched by GetSessionKeyNode.
		/// </summary>
		private static string GetSessionKeyId(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			XmlElement encryptedDataNode = GetEncryptedDataNode(xmlMessage, xmlNamespaceManager);

			string xpath = "ds:KeyInfo/wsse:SecurityTokenReference/wsse:Reference/@URI";

			XmlNode referenceUriNode = encryptedDataNode.SelectSingleNode(xpath, xmlNamespaceManager);

			return referenceUriNode.Value.Substring(1);
		}

		/// <summary>
		/// Accepts rsa-oaep-mgf1p as well as the rsa-1_5 that Encrypt writes, and any other
		/// algorithm is refused. The certificate must carry a private key usable as
		/// RSACryptoServiceProvider. The EncryptedKey is checked against the data id and the
		/// certificate before any RSA work is done. The EncryptedKey node is removed once the key
		/// is recovered.
		/// </summary>
		private static byte[] DecryptSessionKey(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager, X509Certificate2 certificate, string encryptedDataId, string sessionKeyId)
		{
			XmlElement encryptedKey = GetSessionKeyNode(xmlMessage, xmlNamespaceManager, sessionKeyId);

			if (encryptedKey == null)
			{
				throw new EncryptionException("Encrypted key not found");
			}

			CheckEncryptedDataId(encryptedKey, xmlNamespaceManager, encryptedDataId);

			string encryptionMethodAlgorithm = GetEncryptionMethodAlgorithm(encryptedKey, xmlNamespaceManager);

			bool useOaep = (encryptionMethodAlgorithm == XmlNamespace.XmlEncoding + "rsa-oaep-mgf1p");

			if (! useOaep && encryptionMethodAlgorithm != XmlNamespace.XmlEncoding + "rsa-1_5")
			{
				throw new EncryptionException("Invalid encryption algorithm.");
			}

			CheckEncryptionCertificate(encryptedKey, xmlNamespaceManager, certificate);

			string cipherValueSelectionPath = "e:CipherData/e:CipherValue";
			XmlNode cipherValueNode = encryptedKey.SelectSingleNode(cipherValueSelectionPath, xmlNamespaceManager);

			var rsaKey = (RSACryptoServiceProvider) certificate.PrivateKey;
			byte[] cipherBytes = Convert.FromBase64String(cipherValueNode.InnerText);

			byte[] sessionKey = EncryptedXml.DecryptKey(cipherBytes, rsaKey, useOaep);

			encryptedKey.ParentNode.RemoveChild(encryptedKey);

			return sessionKey;
		}

		private static void DecryptBody(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager, byte[] sessionKey)
		{
			XmlElement encryptedDataNode = GetEncryptedDataNode(xmlMessage, xmlNamespaceManager);

			// Only aes256-cbc is accepted, which matches both the 256-bit key and the CBC mode set
			// below.
			CheckEncryptionMethod(encryptedDataNode, xmlNamespaceManager, XmlNamespace.XmlEncoding + "aes256-cbc");

			using (var decryptionKey = new AesCryptoServiceProvider())
			{
				decryptionKey.Key = sessionKey;
				decryptionKey.Mode = CipherMode.CBC;

				var encryptedData = new EncryptedData();

				try
				{
					// Malformed EncryptedData markup is rethrown as EncryptionException, keeping
					// the original error as the inner exception.
					encryptedData.LoadXml(encryptedDataNode);
				}
				catch (Exception e)
				{
					throw new EncryptionException("Invalid encryption.", e);
				}

				var encryptedXml = new EncryptedXml(xmlMessage);

				byte[] encryptedBytes = encryptedXml.DecryptData(encryptedData, decryptionKey);

				// ReplaceData parses the decrypted bytes as XML and puts them in place of the
				// EncryptedData node, so Body gets back its original children.
				encryptedXml.ReplaceData(encryptedDataNode, encryptedBytes);
			}
		}

		/// <summary>
		/// Ensures the key's ReferenceList names this EncryptedData, so a key listed for other data
		/// is refused.
		/// </summary>
		private static void CheckEncryptedDataId(XmlElement sessionKeyNode, XmlNamespaceManager xmlNamespaceManager, string encryptedDataId)
		{
			string xpath = "e:ReferenceList/e:DataReference[@URI='#" + encryptedDataId + "']";

			XmlNode referenceListNode = sessionKeyNode.SelectSingleNode(xpath, xmlNamespaceManager);

			if (referenceListNode == null)
			{
				throw new EncryptionException("Encrypted body id is not referenced in encrypted key.");
			}
		}

		/// <summary>
		/// Returns the key-transport algorithm URI for the caller to decide on, and throws only
		/// when it is missing.
		/// </summary>
		private static string GetEncryptionMethodAlgorithm(XmlElement xmlElement, XmlNamespaceManager xmlNamespaceManager)
		{
			string xpath = "e:EncryptionMethod/@Algorithm";
			XmlNode encryptionMethodNode = xmlElement.SelectSingleNode(xpath, xmlNamespaceManager);

			if (encryptionMethodNode == null)
			{
				throw new EncryptionException("Encryption algorithm not found.");
			}

			return encryptionMethodNode.Value;
		}

		/// <summary>
		/// Unlike GetEncryptionMethodAlgorithm, this requires an exact match with the one expected
		/// URI.
		/// </summary>
		private static void CheckEncryptionMethod(XmlElement xmlElement, XmlNamespaceManager xmlNamespaceManager, string expectedAlgorithm)
		{
			string xpath = "e:EncryptionMethod/@Algorithm";
			XmlNode encryptionMethodNode = xmlElement.SelectSingleNode(xpath, xmlNamespaceManager);

			if (encryptionMethodNode == null)
			{
				throw new EncryptionException("Encryption algorithm not found.");
			}

			if (encryptionMethodNode.Value != expectedAlgorithm)
			{
				throw new EncryptionException("Invalid encryption algorithm.");
			}
		}

		/// <summary>
		/// Recomputes the caller certificate's encoded subject key identifier and compares it with
		/// the one in the message. Decrypting with the wrong certificate therefore fails here with
		/// a clear message instead of inside RSA decryption.
		/// </summary>
		private static void CheckEncryptionCertificate(XmlElement encryptedKey, XmlNamespaceManager xmlNamespaceManager, X509Certificate2 certificate)
		{
			string xpath = "ds:KeyInfo/wsse:SecurityTokenReference/wsse:KeyIdentifier";
			XmlNode keyIdentifierNode = encryptedKey.SelectSingleNode(xpath, xmlNamespaceManager);

			XmlAttribute valueTypeAttribute = keyIdentifierNode.Attributes["ValueType"];

			if (valueTypeAttribute == null)
			{
				throw new EncryptionException("ValueType attribute not defined.");
			}

			if (valueTypeAttribute.Value != XmlNamespace.X509TokenProfile + "#X509SubjectKeyIdentifier")
			{
				throw new EncryptionException("ValueType attribute has not the expected value.");
			}

			XmlAttribute encodingTypeAttribute = keyIdentifierNode.Attributes["EncodingType"];

			if (encodingTypeAttribute == null)
			{
				throw new EncryptionException("EncodingType not defined.");
			}

			if (encodingTypeAttribute.Value != XmlNamespace.WsSoapMessageSecurity + "#Base64Binary")
			{
				throw new EncryptionException("EncodingType attribute has not the expected value.");
			}

			// Exactly one child is required, namely the Base64 text node, so the identifier can be
			// read from FirstChild.
			if (keyIdentifierNode.ChildNodes.Count != 1)
			{
				throw new EncryptionException("Subject key identifier is not defined.");
			}

			string subjectKeyIdValue = keyIdentifierNode.FirstChild.Value;
			string expetedSubjectKeyIdValue = GetEncodedSubjectKeyId(certificate);

			if (subjectKeyIdValue != expetedSubjectKeyIdValue)
			{
				throw new EncryptionException("Subject key identifier has not the expected value.");
			}
		}

		/// <summary>
		/// The Timestamp is appended before the BinarySecurityToken, so they appear in that order
		/// in Security. All three ids come back so SignMessageBody can reference them.
		/// </summary>
		private static void PrepareMessageForSignature(XmlDocument xmlMessage, X509Certificate2 certificate, XmlNamespaceManager xmlNamespaceManager, TimeSpan expirationDelay,
			out string timestampId, out string binarySecurityTokenId, out string bodyId)
		{
			// Append timestamp

			timestampId = CreateAndAppendTimestamp(xmlMessage, xmlNamespaceManager, expirationDelay);

			// Append binary security token

			binarySecurityTokenId = CreateAndAppendBinarySecurityToken(xmlMessage, certificate, xmlNamespaceManager);

			// Append Id to body

			bodyId = AppendIdToBody(xmlMessage, xmlNamespaceManager);
		}

		/// <summary>
		/// Signs with rsa-sha1 and exclusive canonicalization. KeyInfo points to the
		/// BinarySecurityToken by id rather than embedding key data. The "#id" URIs are resolved
		/// through the same id lookup that IsSignedElement uses.
		/// </summary>
		private static void SignMessageBody(XmlDocument xmlMessage, X509Certificate2 certificate, XmlNamespaceManager xmlNamespaceManager,
			string timestampId, string binarySecurityTokenId, string bodyId)
		{
			// Signature container

			var signedXml = new CustomIdSignedXml(xmlMessage);

			// The certificate must hold an accessible private key, because ComputeSignature uses
			// it.
			signedXml.SigningKey = certificate.PrivateKey;
			signedXml.SignedInfo.SignatureMethod = XmlNamespace.DigitalSignature + "rsa-sha1";
			signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#";

			// KeyInfo indicates which security token is required to check the signature.

			XmlElement certificateNode = CreateSecurityTokenReferenceNodeForCertificate(xmlMessage, binarySecurityTokenId);
			var keyInfoNode = new KeyInfoNode(certificateNode);

			signedXml.KeyInfo.AddClause(keyInfoNode);

			// Digest of timestamp and body

			var bodyReference = new Reference
			{
				Uri = "#" + timestampId
			};

			// Despite its name, this reference digests the Timestamp and the next one digests the
			// Body. Both are needed, because CheckSignature rejects a message that lacks either.
			signedXml.AddReference(bodyReference);

			var timestampReference = new Reference
			{
				Uri = "#" + bodyId
			};

			signedXml.AddReference(timestampReference);

			// Signature is computed *after* references are added.

			signedXml.ComputeSignature();

			// Append signature to security header

			XmlNode signaturenode = xmlMessage.ImportNode(signedXml.GetXml(), deep: true);
			// The Signature is appended, so it follows the Timestamp and BinarySecurityToken, and
			// it follows any EncryptedKey because that one was prepended.
			XmlElement securityNode = GetSecurityNode(xmlMessage, xmlNamespaceManager);

			securityNode.AppendChild(signaturenode);
		}

		/// <summary>
		/// Creates wsu:Timestamp with Created and Expires children and a wsu:Id for the signature
		/// reference, and appends it to the existing Security header.
		/// </summary>
		private static string CreateAndAppendTimestamp(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager, TimeSpan expirationDelay)
		{
			// Create timestamp
			// <wsu:Timestamp>

			string timestampId = GenerateId("Timestamp");

			// This is local time. RoundtripKind writes it with its UTC offset, so the UTC parsing
			// in CheckSignature still yields the correct instant.
			DateTime createdDateTime = DateTime.Now;

			XmlElement securityNode = GetSecurityNode(xmlMessage, xmlNamespaceManager);

			XmlElement timestampNode = xmlMessage.CreateElement(XmlPrefix.WsUtility, "Timestamp", XmlNamespace.WsUtility);

			securityNode.AppendChild(timestampNode);

			// Create an Id attribute
			// wsu:Id="..."
			XmlAttribute timestampIdAttribute = xmlMessage.CreateAttribute(XmlPrefix.WsUtility, "Id", XmlNamespace.WsUtility);
			timestampIdAttribute.Value = timestampId;

			timestampNode.Attributes.Append(timestampIdAttribute);

			// Create created node
			// <wsu:Created>

			XmlElement createdDateTimeNode = xmlMessage.CreateElement(XmlPrefix.WsUtility, "Created", XmlNamespace.WsUtility);

			string createdDateTimeString = XmlConvert.ToString(createdDateTime, XmlDateTimeSerializationMode.RoundtripKind);
			XmlText createdDateTimeTextNode = xmlMessage.CreateTextNode(createdDateTimeString);

			// Append created node
			createdDateTimeNode.AppendChild(createdDateTimeTextNode);
			timestampNode.AppendChild(createdDateTimeNode);

			// Create expires node
			// <wsu:Expires>

			XmlElement expiresDateTimeNode = xmlMessage.CreateElement(XmlPrefix.WsUtility, "Expires", XmlNamespace.WsUtility);

			// With the default delay, a Created time of 10:00 gives Expires at 10:30, written with
			// the same offset.
			DateTime expiresDateTime = createdDateTime.Add(expirationDelay);
			string expiresDateTimeString = XmlConvert.ToString(expiresDateTime, XmlDateTimeSerializationMode.RoundtripKind);
			XmlText expiresDateTimeTextNode = xmlMessage.CreateTextNode(expiresDateTimeString);

			// Append expires node
			expiresDateTimeNode.AppendChild(expiresDateTimeTextNode);
			timestampNode.AppendChild(expiresDateTimeNode);

			return timestampId;
		}

		/// <summary>
		/// Embeds the signer's certificate in the header under a wsu:Id, which the signature's
		/// KeyInfo reference points to.
		/// </summary>
		private static string CreateAndAppendBinarySecurityToken(XmlDocument xmlMessage, X509Certificate2 certificate, XmlNamespaceManager xmlNamespaceManager)
		{
			// Add binary security token

			// Create ids.

			string binarySecurityTokenId = GenerateId("BST");

			// Append BinarySecurityToken node to security header.

			XmlElement securityNode = GetSecurityNode(xmlMessage, xmlNamespaceManager);

			// Create a BinarySecurityToken node
			// <wsse:BinarySecurityToken>
			XmlElement binarySecurityNode = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "BinarySecurityToken", XmlNamespace.WsSecurity);

			// Append the BinarySecurityToken node to the security header
			securityNode.AppendChild(binarySecurityNode);

			// Create a ValueType attribute and add it to BinarySecurityToken node
			// ValueType="..."
			XmlAttribute valueTypeAttribute = xmlMessage.CreateAttribute("ValueType");
			valueTypeAttribute.Value = XmlNamespace.X509TokenProfile + "#X509v3";

			// Append the ValueType attribute to the BinarySecurityToken node
			binarySecurityNode.Attributes.Append(valueTypeAttribute);

			// Create an EncodingType attribute and add it to BinarySecurityToken node
			// EncodingType="..."
			XmlAttribute encodingTypeAttribute = xmlMessage.CreateAttribute("EncodingType");
			encodingTypeAttribute.Value = XmlNamespace.WsSoapMessageSecurity + "#Base64Binary";

			// Append the EncodingType attribute to the BinarySecurityToken node
			binarySecurityNode.Attributes.Append(encodingTypeAttribute);

			// Create an Id attribute and add it to BinarySecurityToken node
			// wsu:Id="..."
			XmlAttribute idAttribute = xmlMessage.CreateAttribute(XmlPrefix.WsUtility, "Id", XmlNamespace.WsUtility);
			idAttribute.Value = binarySecurityTokenId;

			// Append the Id attribute to the BinarySecurityToken node
			binarySecurityNode.Attributes.Append(idAttribute);

			// Add certificate with base 64 encoding in the node
			byte[] certificateRawData = certificate.Export(X509ContentType.Cert);

			// Export with X509ContentType.Cert yields the DER public certificate only, so no
			// private key material enters the message.
			string certificateBase64Data = Convert.ToBase64String(certificateRawData);

			XmlText base64BinaryCertificate = xmlMessage.CreateTextNode(certificateBase64Data);

			// Append to BinarySecurityToken node
			binarySecurityNode.AppendChild(base64BinaryCertificate);

			return binarySecurityTokenId;
		}

		/// <summary>
		/// XmlAttributeCollection.Append replaces an existing attribute of the same name, so a Body
		/// that already has a wsu:Id gets a fresh one.
		/// </summary>
		private static string AppendIdToBody(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			// Generate an id for the body.

			string bodyId = GenerateId("Body");

			// Add id in body

			XmlElement bodyNode = GetBodyNode(xmlMessage, xmlNamespaceManager);

			// Create an Id attribute
			// wsu:Id="..."
			XmlAttribute wsuIdAttribute = xmlMessage.CreateAttribute(XmlPrefix.WsUtility, "Id", XmlNamespace.WsUtility);
			wsuIdAttribute.Value = bodyId;

			// Append the Id attribute to the Body node
			bodyNode.Attributes.Append(wsuIdAttribute);

			return bodyId;
		}

		/// <summary>
		/// Carries only a URI pointing to the EncryptedKey id, which is the form GetSessionKeyId
		/// expects to read.
		/// </summary>
		private static XmlElement CreateSecurityTokenReferenceNodeForSessionKey(XmlDocument xmlMessage, string id)
		{
			// Create a security token reference
			// <wsse:SecurityTokenReference>
			XmlElement securityTokenNode = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "SecurityTokenReference", XmlNamespace.WsSecurity);

			// Create a reference to the session key
			// <wsse:Reference>
			XmlElement referenceNode = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "Reference", XmlNamespace.WsSecurity);

			// Append the reference to the security token
			securityTokenNode.AppendChild(referenceNode);

			// Create an URI attribute to refer.
			// URI="..."
			XmlAttribute uriAttribute = xmlMessage.CreateAttribute("URI");
			uriAttribute.Value = "#" + id;

			// Append the URI attribute to the reference
			referenceNode.Attributes.Append(uriAttribute);

			return securityTokenNode;
		}

		/// <summary>
		/// Unlike the session key reference, this one adds ValueType X509v3 to match the
		/// BinarySecurityToken it points to.
		/// </summary>
		private static XmlElement CreateSecurityTokenReferenceNodeForCertificate(XmlDocument xmlMessage, string id)
		{
			// Create a security token reference
			// <wsse:SecurityTokenReference>
			XmlElement securityTokenNode = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "SecurityTokenReference", XmlNamespace.WsSecurity);

			// Create a reference to the certificate
			// <wsse:Reference>
			XmlElement referenceNode = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "Reference", XmlNamespace.WsSecurity);

			// Append the reference to the security token
			securityTokenNode.AppendChild(referenceNode);

			// Create an URI attribute to refer the binary security token
			// URI="..."
			XmlAttribute uriAttribute = xmlMessage.CreateAttribute("URI");
			uriAttribute.Value = "#" + id;

			// Append the URI attribute to the Reference node
			referenceNode.Attributes.Append(uriAttribute);

			// Create a ValueType attribute
			// ValueType="..."
			XmlAttribute valueTypeAttribute = xmlMessage.CreateAttribute("ValueType");
			valueTypeAttribute.Value = XmlNamespace.X509TokenProfile + "#X509v3";

			// Append the ValueType attribute to the Reference node
			referenceNode.Attributes.Append(valueTypeAttribute);

			return securityTokenNode;
		}

		/// <summary>
		/// Writes the document to memory and reloads it into a new instance with whitespace
		/// preserved. Only the caller's reference changes to the new document, and the old object
		/// is left as it was.
		/// </summary>
		private static void SerializeAndDeserialize(ref XmlDocument xmlDocument)
		{
			var stream = new MemoryStream();

			using (XmlWriter writer = XmlWriter.Create(stream))
			{
				xmlDocument.Save(writer);
			}

			// The stream is rewound so Load reads from the first byte written.
			stream.Position = 0;

			xmlDocument = new XmlDocument
			{
				PreserveWhitespace = true
			};

			xmlDocument.Load(stream);
		}

		/// <summary>
		/// XPath prefixes are resolved through this manager, not through the document's own
		/// declarations. A message written with other prefixes for the same namespace URIs
		/// therefore still matches.
		/// </summary>
		private static XmlNamespaceManager CreateXmlNamespaceManager(XmlDocument xmlMessage)
		{
			var xmlNamespaceManager = new XmlNamespaceManager(xmlMessage.NameTable);
			xmlNamespaceManager.AddNamespace(XmlPrefix.DigitalSignature, XmlNamespace.DigitalSignature);
			xmlNamespaceManager.AddNamespace(XmlPrefix.SoapEnvelope, XmlNamespace.SoapEnvelope);
			xmlNamespaceManager.AddNamespace(XmlPrefix.WsSecurity, XmlNamespace.WsSecurity);
			xmlNamespaceManager.AddNamespace(XmlPrefix.WsUtility, XmlNamespace.WsUtility);
			xmlNamespaceManager.AddNamespace(XmlPrefix.XmlEncoding, XmlNamespace.XmlEncoding);

			return xmlNamespaceManager;
		}

		/// <summary>
		/// Returns null when the root is not a SOAP Envelope. GetHeader and GetBodyNode then fail
		/// with a NullReferenceException.
		/// </summary>
		private static XmlElement GetEnvelope(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			string envelopePath = "/soapenv:Envelope";

			XmlNode result = xmlMessage.SelectSingleNode(envelopePath, xmlNamespaceManager);

			return (XmlElement) result;
		}

		/// <summary>
		/// Returns null when the Envelope has no Header, and GetSecurityNode would then fail on
		/// that null.
		/// </summary>
		private static XmlElement GetHeader(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			XmlElement envelope = GetEnvelope(xmlMessage, xmlNamespaceManager);

			string headerPath = "soapenv:Header";

			XmlNode result = envelope.SelectSingleNode(headerPath, xmlNamespaceManager);

			return (XmlElement) result;
		}

		/// <summary>
		/// Returns null when the Header has no Security element. CheckSignature and
		/// CreateSecurityNodeIdNotDefined both depend on that null.
		/// </summary>
		private static XmlElement GetSecurityNode(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			XmlElement header = GetHeader(xmlMessage, xmlNamespaceManager);

			string securityPath = "wsse:Security";

			XmlNode result = header.SelectSingleNode(securityPath, xmlNamespaceManager);

			return (XmlElement) result;
		}

		private static XmlElement GetBodyNode(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			XmlElement envelope = GetEnvelope(xmlMessage, xmlNamespaceManager);

			string bodyPath = "soapenv:Body";

			XmlNode result = envelope.SelectSingleNode(bodyPath, xmlNamespaceManager);

			return (XmlElement) result;
		}

		/// <summary>
		/// Finds EncryptedData only as a direct child of Body, which is where EncryptBody places
		/// it.
		/// </summary>
		private static XmlElement GetEncryptedDataNode(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			XmlElement bodyNode = GetBodyNode(xmlMessage, xmlNamespaceManager);

			string selectEncryptionDataNode = "e:EncryptedData";

			XmlNode result = bodyNode.SelectSingleNode(selectEncryptionDataNode, xmlNamespaceManager);

			return (XmlElement) result;
		}

		/// <summary>
		/// Matches the unprefixed Id attribute that EncryptedKey.GetXml writes. The id is placed
		/// inside a quoted XPath literal.
		/// </summary>
		private static XmlElement GetSessionKeyNode(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager, string sessionKeyId)
		{
			XmlElement securityNode = GetSecurityNode(xmlMessage, xmlNamespaceManager);

			string xpath = "e:EncryptedKey[@Id='" + sessionKeyId + "']";

			XmlNode result = securityNode.SelectSingleNode(xpath, xmlNamespaceManager);

			return (XmlElement) result;
		}

		/// <summary>
		/// Creates the Security element only when it is missing, so Encrypt and Sign called on one
		/// message share one header. mustUnderstand is set to "1" in the envelope namespace, under
		/// the prefix "s".
		/// </summary>
		private static XmlElement CreateSecurityNodeIdNotDefined(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			XmlElement securityNode = GetSecurityNode(xmlMessage, xmlNamespaceManager);

			if (securityNode == null)
			{
				securityNode = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "Security", XmlNamespace.WsSecurity);

				XmlElement header = GetHeader(xmlMessage, xmlNamespaceManager);
				header.AppendChild(securityNode);

				var mustUnderstandAttribute = xmlMessage.CreateAttribute("s", "mustUnderstand", XmlNamespace.SoapEnvelope);
				mustUnderstandAttribute.Value = "1";
				securityNode.Attributes.Append(mustUnderstandAttribute);
			}

			return securityNode;
		}

		/// <summary>
		/// The prefix keeps every id starting with a letter, as XML ids require, because a GUID may
		/// start with a digit. For example, "BST" gives "BST-" followed by a 36-character GUID.
		/// </summary>
		private static string GenerateId(string prefix)
		{
			return prefix + "-" + Guid.NewGuid();
		}

		/// <summary>
		/// NextSibling is read before each removal, because a removed node no longer has siblings.
		/// </summary>
		private static void RemoveAllChildren(XmlElement xmlElement)
		{
			XmlNode child = xmlElement.FirstChild;
			XmlNode next;

			while (child != null)
			{
				next = child.NextSibling;
				xmlElement.RemoveChild(child);

				child = next;
			}
		}


		/// <summary>
		/// These URIs are used both to create elements and, through CreateXmlNamespaceManager, for
		/// every XPath lookup.
		/// </summary>
		private static class XmlNamespace
		{
			public const string SoapEnvelope = "http://schemas.xmlsoap.org/soap/envelope/";
			public const string DigitalSignature = "http://www.w3.org/2000/09/xmldsig#";
			public const string XmlEncoding = "http://www.w3.org/2001/04/xmlenc#";
			public const string WsUtility = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
			public const string WsSecurity = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
			public const string WsSoapMessageSecurity = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0";
			public const string X509TokenProfile = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0";
		}

		/// <summary>
		/// These prefixes are used on created elements and inside the XPath strings, so renaming
		/// one means changing both.
		/// </summary>
		private static class XmlPrefix
		{
			public const string SoapEnvelope = "soapenv";
			public const string DigitalSignature = "ds";
			public const string XmlEncoding = "e";
			public const string WsUtility = "wsu";
			public const string WsSecurity = "wsse";
		}

		private static class XmlConstant
		{
			/// <summary>
			/// The certificate extension OID used to find the Subject Key Identifier in
			/// GetEncodedSubjectKeyId.
			/// </summary>
			public const string SubjectKeyIdOid = "2.5.29.14";
		}

		/// <summary>
		/// Used by Sign when no expiration delay is given.
		/// </summary>
		private static readonly TimeSpan DefaultExpirationDelay = TimeSpan.FromMinutes (30);
	}
}
