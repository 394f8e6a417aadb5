/*
 * Wraps, unwraps, encrypts, decrypts, signs and verifies SOAP messages held in an XmlDocument,
 * using the WS-Security element layout. Each public method changes the document in place through
 * shared lookups (Envelope to Header to wsse:Security, and Envelope to Body), made with one
 * namespace manager built per call, and returns the document. Encryption moves the Body content
 * into an EncryptedData element under an AES-256 session key and puts that key, RSA-encrypted to
 * the certificate, as an EncryptedKey at the front of the Security header; decryption reverses
 * this after checking the cross references and the certificate's subject key identifier. Signing
 * adds a Timestamp, a BinarySecurityToken and a wsu:Id on Body, then appends a signature covering
 * Timestamp and Body; verification checks the signature, those references and the expiry, then
 * strips the Security header. Sign and Encrypt need an Envelope that already has a Header, which
 * AddSoapHeaderAndBody creates.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using Quanotra.Security;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;

namespace Quanotra.Xml.Soap
{
	public static class SoapHelper
	{
		/// <summary>
		/// Returns true only when the text parses as XML and its root element is in the SOAP
		/// envelope namespace; the root's local name is not checked.
		/// </summary>
		public static bool IsSoap(string message)
		{
			// Null is answered directly, so LoadXml is never reached with it.
			if (message == null)
			{
				return false;
			}

			XmlDocument xmlMessage = new XmlDocument ();
			// Malformed text makes LoadXml throw XmlException, which is turned into a false result
			// instead of reaching the caller.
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
		/// Moves the current root element into a new soapenv:Envelope, under its Body, and leaves
		/// an empty Header in front of it. The document must have a root element. The Header is
		/// needed later, because the Security header lookup and creation both go through it.
		/// </summary>
		public static XmlDocument AddSoapHeaderAndBody(this XmlDocument source)
		{
			XmlElement soapEnvelope = source.CreateElement (XmlPrefix.SoapEnvelope, "Envelope", XmlNamespace.SoapEnvelope);
			XmlElement soapHeader = source.CreateElement (XmlPrefix.SoapEnvelope, "Header", XmlNamespace.SoapEnvelope);
			XmlElement soapBody = source.CreateElement (XmlPrefix.SoapEnvelope, "Body", XmlNamespace.SoapEnvelope);

			XmlElement xmlMessage = source.DocumentElement;

			// The old root is detached first because an XmlDocument may hold only one document
			// element; appending the Envelope while the old root is still attached would fail.
			source.RemoveChild (xmlMessage);
			source.AppendChild(soapEnvelope);

			soapEnvelope.AppendChild (soapHeader);
			soapEnvelope.AppendChild (soapBody);
			// Body is appended after Header, so the result is Envelope containing Header, then
			// Body, with the original root inside Body.
			soapBody.AppendChild (xmlMessage);

			return source;
		}

		/// <summary>
		/// Reverses AddSoapHeaderAndBody: the first child node of Body becomes the document root,
		/// and the Envelope, with its Header and any other Body children, is dropped.
		/// </summary>
		public static XmlDocument RemoveSoapHeaderAndBody(this XmlDocument source)
		{
			XmlNamespaceManager xmlNamespaceManager = CreateXmlNamespaceManager (source);

			XmlElement soapBody = GetBodyNode(source, xmlNamespaceManager);
			// ChildNodes[0] is the first child of whatever node type; the method depends on the
			// payload element being that first node.
			XmlNode xmlMessage = soapBody.ChildNodes[0];

			source.RemoveChild (source.DocumentElement);
			// Appending the node detaches it from the removed Body, so it now stands alone as the
			// new root.
			source.AppendChild(xmlMessage);

			return source;
		}

		/// <summary>
		/// Encrypts the Body content to the certificate's public key. The session key lives only
		/// inside the using block. The two generated ids tie the pieces together: EncryptedData
		/// names the EncryptedKey through its KeyInfo, and the EncryptedKey names the EncryptedData
		/// through its ReferenceList.
		/// </summary>
		public static XmlDocument Encrypt(this XmlDocument source, X509Certificate2 certificate)
		{
			XmlNamespaceManager xmlNamespaceManager = CreateXmlNamespaceManager(source);

			string encryptedDataId = GenerateId("ED");
			string sessionKeyId = GenerateId("SK");
			using (RijndaelManaged sessionKey = new RijndaelManaged ())
			{
				// Setting KeySize makes the algorithm produce a fresh 256-bit key, which matches
				// the aes256-cbc method written in EncryptBody.
				sessionKey.KeySize = 256;

				// The Security header must exist before EncryptSessionKey, which prepends the
				// EncryptedKey to it without a null check.
				CreateSecurityNodeIdNotDefined (source, xmlNamespaceManager);

				EncryptBody(source, xmlNamespaceManager, sessionKey, encryptedDataId, sessionKeyId);
				EncryptSessionKey(source, certificate, xmlNamespaceManager, sessionKey, encryptedDataId, sessionKeyId);
			}

			return source;
		}

		/// <summary>
		/// Decrypts a message made by Encrypt. The EncryptedData id and the session key id are read
		/// from the Body first. The session key is then recovered and its EncryptedKey removed from
		/// the header, and only then is the Body restored. A message with no EncryptedData in Body
		/// throws EncryptionException.
		/// </summary>
		public static XmlDocument Decrypt(this XmlDocument source, X509Certificate2 certificate)
		{
			XmlNamespaceManager xmlNamespaceManager = CreateXmlNamespaceManager(source);

			string encryptedDataId = GetEncryptedDataId (source, xmlNamespaceManager);
			string sessionKeyId = GetSessionKeyId(source, xmlNamespaceManager);
			byte[] sessionKey = DecryptSessionKey(source, xmlNamespaceManager, certificate, encryptedDataId, sessionKeyId);
			DecryptBody (source, xmlNamespaceManager, sessionKey);

			return source;
		}

		/// <summary>
		/// Signs a SOAP message.
		/// </summary>
		/// <param name="source">The SOAP message.</param>
		/// <param name="certificate">The certificate.</param>
		/// <param name="expirationDelay">The delay before expiration of the signature.</param>
		public static XmlDocument Sign(this XmlDocument source, X509Certificate2 certificate, TimeSpan? expirationDelay = null)
		{
			// The namespace manager is bound to this document's NameTable, so it serves the
			// lookups only for this instance.
			XmlNamespaceManager xmlNamespaceManager = CreateXmlNamespaceManager (source);

			// Signing adds Timestamp, BinarySecurityToken and Signature to the Security header, so
			// the header is created here when it is absent.
			CreateSecurityNodeIdNotDefined (source, xmlNamespaceManager);

			string timestampId;
			string binarySecurityTokenId;
			string bodyId;
			// A null expirationDelay falls back to the 30-minute DefaultExpirationDelay. The three
			// ids come back for SignMessageBody to reference.
			PrepareMessageForSignature (source, certificate, xmlNamespaceManager, expirationDelay ?? DefaultExpirationDelay, out timestampId, out binarySecurityTokenId, out bodyId);

			if (Runtime.IsMono ())
			{
				//	On Mono, we have have to serialize and deserialize the XML document, because
				//	a bug in the normalization algorithm of MONO. While the original document
				//	has a normalization algorithm which returns identical values, independently
				//	of the context (its parents, its siblings, etc.), the normalized values
				//	differ on MONO when the XmlSignature is computed relatively to the XmlDocument.

				source = SerializeAndDeserialize(source);
				// The round trip returned a new XmlDocument, so a manager bound to the new
				// NameTable is needed. Callers must also use the returned document, not the one
				// they passed in, because on this path they differ.
				xmlNamespaceManager = CreateXmlNamespaceManager(source);
			}

			SignMessageBody (source, certificate, xmlNamespaceManager, timestampId, binarySecurityTokenId, bodyId);

			return source;
		}

		/// <summary>
		/// Checks if the SOAP message signature is valid.
		/// </summary>
		/// <param name="source">The SOAP message.</param>
		/// <param name="certificate">The certificate.</param>
		public static XmlDocument CheckSignature(this XmlDocument source, X509Certificate2 certificate)
		{
			// Checks, in order: a Security header, a ds:Signature in it, a valid signature under
			// the certificate's public key, a Timestamp, references that cover both Body and
			// Timestamp, and an Expires not in the past. Any failure throws SignatureException. On
			// success the whole Security header is removed.
			XmlNamespaceManager xmlNamespaceManager = CreateXmlNamespaceManager(source);

			XmlElement securityNode = GetSecurityNode(source, xmlNamespaceManager);
			if (securityNode == null)
			{
				throw new SignatureException (SignatureException.Reasons.Missing, "Missing security information");
			}

			string query = "ds:Signature";
			XmlNode signatureNode = securityNode.SelectSingleNode(query, xmlNamespaceManager);
			if (signatureNode == null)
			{
				throw new SignatureException (SignatureException.Reasons.Missing, "Missing signature");
			}

			// LoadXml reads the existing Signature, and CheckSignature then recomputes the digests
			// against this document and verifies with the public key only.
			CustomIdSignedXml xmlSignature = new CustomIdSignedXml (source);
			xmlSignature.LoadXml ((XmlElement) signatureNode);
			bool isValid = xmlSignature.CheckSignature(certificate.PublicKey.Key);

			if (!isValid)
			{
				throw new SignatureException (SignatureException.Reasons.Tampered, "Invalid signature");
			}

			// The Timestamp is looked up only after the signature has verified; a missing one
			// counts as Missing, not Tampered.
			XmlElement timestampNode = (XmlElement) securityNode.SelectSingleNode("wsu:Timestamp", xmlNamespaceManager);
			if (timestampNode == null)
			{
				throw new SignatureException (SignatureException.Reasons.Missing, "Missing timestamp");
			}

			// A valid signature alone is not enough: it must reference the actual Body and the
			// actual Timestamp of this message. Otherwise a signature over some other element
			// would pass.
			if (!IsSignedReference(xmlSignature, source, GetBodyNode(source, xmlNamespaceManager)) || !IsSignedReference(xmlSignature, source, timestampNode))
			{
				throw new SignatureException (SignatureException.Reasons.Tampered, "Invalid signature");
			}

			XmlNode expiresNode = timestampNode.SelectSingleNode("wsu:Expires", xmlNamespaceManager);
			// Expires is read and converted to UTC before the comparison with UtcNow, so a local
			// offset written by CreateAndAppendTimestamp compares correctly. A Timestamp without
			// Expires skips the check.
			if (expiresNode != null && XmlConvert.ToDateTime(expiresNode.InnerText, XmlDateTimeSerializationMode.Utc) < DateTime.UtcNow)
			{
				throw new SignatureException (SignatureException.Reasons.Tampered, "Expired signature");
			}

			// Removing the header drops everything in it, the Signature, Timestamp,
			// BinarySecurityToken and any EncryptedKey, so the caller gets the message without the
			// security data.
			securityNode.ParentNode.RemoveChild (securityNode);

			return source;
		}

		/// <summary>
		/// True only when the element carries a wsu:Id, some signed reference has URI "#" plus that
		/// Id, and resolving that Id in the document gives back this very element. If another
		/// element with the same Id resolves first, the check fails, so a reference to a look-alike
		/// element does not count.
		/// </summary>
		private static bool IsSignedReference(CustomIdSignedXml signedXml, XmlDocument xmlMessage, XmlElement element)
		{
			// A null element, such as a missing Body, is treated like an element without an Id and
			// yields false.
			XmlAttribute idAttribute = element == null ? null : element.Attributes["Id", XmlNamespace.WsUtility];
			if (idAttribute == null)
			{
				return false;
			}

			foreach (Reference reference in signedXml.SignedInfo.References)
			{
				if (reference.Uri == "#" + idAttribute.Value)
				{
					return signedXml.GetIdElement(xmlMessage, idAttribute.Value) == element;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the inner XML of the first node matching faultPart under faultNode, or an empty
		/// string when nothing matches. The path is evaluated without a namespace manager, so it
		/// cannot use prefixes.
		/// </summary>
		private static string GetSoapFaultPart(XmlNode faultNode, string faultPart)
		{
			XmlNode faultPartNode = faultNode.SelectSingleNode (faultPart);
			if (faultPartNode == null)
			{
				return "";
			}

			return faultPartNode.InnerXml;
		}

		/// <summary>
		/// Replaces the children of Body with one EncryptedData element of Type Content, so the
		/// Body element itself, with its attributes, stays in clear.
		/// </summary>
		private static void EncryptBody(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager, RijndaelManaged sessionKey, string encryptedDataId, string sessionKeyId)
		{
			XmlElement soapBody = GetBodyNode (xmlMessage, xmlNamespaceManager);

			EncryptedXml xmlEncryption = new EncryptedXml (xmlMessage);
			// The true argument of EncryptData encrypts only the content of Body, matching the
			// Content type written below.
			EncryptedData encryptedDataElement = new EncryptedData
			{
				CipherData = new CipherData(xmlEncryption.EncryptData(soapBody, sessionKey, true)),
				EncryptionMethod = new EncryptionMethod("http://www.w3.org/2001/04/xmlenc#aes256-cbc"),
				Id = encryptedDataId,
				Type = "http://www.w3.org/2001/04/xmlenc#Content"
			};

			// create the keyInfoNode with a SecurityTokenReference 
			// KeyInfo/wsse:SecurityTokenReference/wsse:Reference/@URI points to #EK
			XmlElement securityTokenReferenceNode = CreateSecurityTokenReferenceNodeForSessionKey (xmlMessage, sessionKeyId);
			// The KeyInfo points to the EncryptedKey by its session key id; GetSessionKeyId reads
			// that URI back on decryption.
			KeyInfoNode keyInfoNode = new KeyInfoNode (securityTokenReferenceNode);

			// add the keyInfo node to the secret key
			encryptedDataElement.KeyInfo.AddClause(keyInfoNode);

			// GetXml builds the element in a separate document, so it has to be imported before it
			// can go into this message.
			XmlNode xmlEncryptedData = xmlMessage.ImportNode(encryptedDataElement.GetXml(), true);

			// Old children are removed only after encryption has succeeded, so an exception above
			// leaves the Body unchanged.
			RemoveAllChildren(soapBody);
			soapBody.AppendChild(xmlEncryptedData);
		}

		/// <summary>
		/// Wraps the AES key with the certificate's RSA public key using PKCS#1 v1.5. The false
		/// argument means no OAEP, which matches the rsa-1_5 method URI. The resulting EncryptedKey
		/// is placed first in the Security header. The cast means the certificate's public key must
		/// be usable as RSACryptoServiceProvider.
		/// </summary>
		private static void EncryptSessionKey(XmlDocument xmlMessage, X509Certificate2 certificate, XmlNamespaceManager xmlNamespaceManager, RijndaelManaged sessionKey, string encryptedDataId, string sessionKeyId)
		{
			// create the EncryptedKey element for the AES key.
			RSACryptoServiceProvider rsaCryptoServiceProvider = (RSACryptoServiceProvider) certificate.PublicKey.Key;
			// The EncryptedKey Id is the sessionKeyId that EncryptedData already refers to,
			// closing the link in one direction.
			EncryptedKey encryptedKeyElement = new EncryptedKey
			{
				CipherData = new CipherData(EncryptedXml.EncryptKey(sessionKey.Key, rsaCryptoServiceProvider, false)),
				EncryptionMethod = new EncryptionMethod("http://www.w3.org/2001/04/xmlenc#rsa-1_5"),
				Id = sessionKeyId
			};

			// create the keyInfoNode with a SecurityTokenReference 
			// KeyInfo/wsse:SecurityTokenReference/wsse:KeyIdentifier/#text points to subject key identifier of the certificate that was used for the encrypting the session key.
			XmlElement securityTokenReferenceNode = CreateSecurityTokenReferenceNode (xmlMessage, certificate);
			KeyInfoNode keyInfoNode = new KeyInfoNode (securityTokenReferenceNode);

			// add the keyInfo node to the secret key
			encryptedKeyElement.KeyInfo.AddClause(keyInfoNode);

			// the ReferenceList/DataReference/@URI points to the ED
			DataReference dataReference = new DataReference
			{
				Uri = "#" + encryptedDataId
			};

			// The DataReference closes the link the other way; CheckEncryptedDataId requires it
			// during decryption.
			encryptedKeyElement.ReferenceList.Add(dataReference);

			XmlNode xmlEncryptedKey = xmlMessage.ImportNode(encryptedKeyElement.GetXml(), true);

			XmlElement securityNode = GetSecurityNode(xmlMessage, xmlNamespaceManager);
			// Prepending puts the EncryptedKey ahead of any Timestamp, token or Signature already
			// in the header.
			securityNode.PrependChild(xmlEncryptedKey);
		}

		/// <summary>
		/// Builds wsse:SecurityTokenReference/wsse:KeyIdentifier holding the certificate's subject
		/// key identifier in Base64, with ValueType and EncodingType attributes that
		/// CheckEncryptionCertificate later requires to match exactly.
		/// </summary>
		private static XmlElement CreateSecurityTokenReferenceNode(XmlDocument xmlMessage, X509Certificate2 certificate)
		{
			XmlElement securityTokenReferenceElement = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "SecurityTokenReference", XmlNamespace.WsSecurity);
			XmlElement keyIdentifierElement = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "KeyIdentifier", XmlNamespace.WsSecurity);

			securityTokenReferenceElement.AppendChild(keyIdentifierElement);

			// ValueType and EncodingType are created without a namespace, which is how
			// CheckEncryptionCertificate looks them up by plain name.
			XmlAttribute valueTypeAttribute = xmlMessage.CreateAttribute("ValueType");
			valueTypeAttribute.Value = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509SubjectKeyIdentifier";
			keyIdentifierElement.Attributes.Append(valueTypeAttribute);

			XmlAttribute encodingTypeAttribute = xmlMessage.CreateAttribute("EncodingType");
			encodingTypeAttribute.Value = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
			keyIdentifierElement.Attributes.Append(encodingTypeAttribute);

			string encodedSubjectKeyId = GetEncodedSubjectKeyId(certificate);
			XmlText subjectKeyIdNode = xmlMessage.CreateTextNode(encodedSubjectKeyId);
			keyIdentifierElement.AppendChild(subjectKeyIdNode);

			return securityTokenReferenceElement;
		}

		/// <summary>
		/// Returns the subject key identifier as Base64. When the certificate has no such
		/// extension, one is derived from its public key. Encryption and the decryption check both
		/// call this, so the two sides compare identical strings.
		/// </summary>
		private static string GetEncodedSubjectKeyId(X509Certificate2 certificate)
		{
			string oid = XmlConstant.SubjectKeyIdOid;

			X509ExtensionCollection certificateExtensions = certificate.Extensions;
			X509SubjectKeyIdentifierExtension subjectKeyIdentifier = (X509SubjectKeyIdentifierExtension) certificateExtensions[oid];
			if (subjectKeyIdentifier == null)
			{
				// The false argument marks the derived extension as non-critical; it exists only
				// in memory and is never added to the certificate.
				subjectKeyIdentifier = new X509SubjectKeyIdentifierExtension(certificate.PublicKey, false);
			}

			// RawData is the DER encoding of the extension value, an OCTET STRING. Its first two
			// bytes are the tag and a one-byte length, and they are skipped. For example, a
			// 20-byte identifier has 22 raw bytes; bytes 2 to 21 are encoded, giving 28 Base64
			// characters.
			var certificateSubject = subjectKeyIdentifier.RawData;
			int bytesToSkipAfterSubjectId = 2;
			int subjectIdSize = certificateSubject.Length - bytesToSkipAfterSubjectId;
			return Convert.ToBase64String(certificateSubject, bytesToSkipAfterSubjectId, subjectIdSize);
		}

		/// <summary>
		/// Reads the plain Id attribute of the EncryptedData in Body; it throws EncryptionException
		/// when Body holds no EncryptedData.
		/// </summary>
		private static string GetEncryptedDataId(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			XmlElement encryptedDataElement = GetEncryptedDataNode (xmlMessage, xmlNamespaceManager);
			if (encryptedDataElement == null)
			{
				throw new EncryptionException ("Message should be encrypted");
			}

			XmlAttribute encryptedDataIdAttribute = encryptedDataElement.Attributes["Id"];
			return encryptedDataIdAttribute.Value;
		}

		private static string GetSessionKeyId(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			XmlElement encryptedDataElement = GetEncryptedDataNode(xmlMessage, xmlNamespaceManager);
			string query = "ds:KeyInfo/wsse:SecurityTokenReference/wsse:Reference/@URI";
			XmlNode encryptedDataIdNode = encryptedDataElement.SelectSingleNode(query, xmlNamespaceManager);

			// Remove # character
			return encryptedDataIdNode.Value.Substring(1);
		}

		/// <summary>
		/// Finds the EncryptedKey whose Id matches, checks that it lists this EncryptedData, that
		/// its algorithm is RSA OAEP or RSA 1.5, and that it names this certificate. It then
		/// unwraps the key with the private key and removes the EncryptedKey from the header. The
		/// checks come before decryption, so a mismatched message is rejected before the private
		/// key is used.
		/// </summary>
		private static byte[] DecryptSessionKey(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager, X509Certificate2 certificate, string encryptedDataId, string sessionKeyId)
		{
			XmlElement encryptedKey = GetSessionKeyNode(xmlMessage, xmlNamespaceManager, sessionKeyId);

			if (encryptedKey == null)
			{
				throw new EncryptionException ("Encrypted key not found");
			}

			CheckEncryptedDataId (encryptedKey, xmlNamespaceManager, encryptedDataId);

			string algorithm = GetEncryptionMethodAlgorithm(encryptedKey, xmlNamespaceManager);
			// Only the two RSA method URIs are accepted. The OAEP flag passed to DecryptKey
			// follows from which one is present; a message from EncryptSessionKey carries rsa-1_5,
			// so useOaep is false.
			bool useOaep = algorithm == "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";

			if (!useOaep && algorithm != "http://www.w3.org/2001/04/xmlenc#rsa-1_5")
			{
				throw new EncryptionException ("Invalid encryption algorithm.");
			}

			CheckEncryptionCertificate (encryptedKey, xmlNamespaceManager, certificate);

			string query = "e:CipherData/e:CipherValue";
			XmlNode encryptedKeyValue = encryptedKey.SelectSingleNode(query, xmlNamespaceManager);

			// The certificate must carry a private key usable as RSACryptoServiceProvider; the
			// public key alone cannot unwrap the session key.
			RSACryptoServiceProvider rsaCryptoServiceProvider = (RSACryptoServiceProvider) certificate.PrivateKey;
			byte[] encryptedSessionKey = Convert.FromBase64String(encryptedKeyValue.InnerText);
			byte[] sessionKey = EncryptedXml.DecryptKey(encryptedSessionKey, rsaCryptoServiceProvider, useOaep);

			// The EncryptedKey is removed only after unwrapping has succeeded, leaving the header
			// as it was if DecryptKey throws.
			encryptedKey.ParentNode.RemoveChild(encryptedKey);

			return sessionKey;
		}

		/// <summary>
		/// Requires the EncryptedData to declare aes256-cbc, decrypts it with the unwrapped key,
		/// and puts the resulting XML in place of the EncryptedData element, so Body gets back its
		/// original children.
		/// </summary>
		private static void DecryptBody(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager, byte[] sessionKey)
		{
			XmlElement encryptedDataElement = GetEncryptedDataNode(xmlMessage, xmlNamespaceManager);
			CheckEncryptionMethod (encryptedDataElement, xmlNamespaceManager, "http://www.w3.org/2001/04/xmlenc#aes256-cbc");

			using (AesCryptoServiceProvider crypt = new AesCryptoServiceProvider ())
			{
				// Assigning the key fixes the key size from its length; the 32 bytes produced by
				// Encrypt give AES-256.
				crypt.Key = sessionKey;
				crypt.Mode = CipherMode.CBC;

				EncryptedData encryptedData = new EncryptedData ();
				// Malformed EncryptedData markup is reported as EncryptionException, with the
				// parse error kept as the inner exception.
				try
				{
					encryptedData.LoadXml(encryptedDataElement);
				}
				catch (Exception exception)
				{
					throw new EncryptionException ("Invalid encryption.", exception);
				}

				EncryptedXml xmlEncryption = new EncryptedXml (xmlMessage);
				byte[] decryptedData = xmlEncryption.DecryptData (encryptedData, crypt);
				xmlEncryption.ReplaceData (encryptedDataElement, decryptedData);
			}
		}

		private static void CheckEncryptedDataId(XmlElement sessionKeyNode, XmlNamespaceManager xmlNamespaceManager, string encryptedDataId)
		{
			string query = string.Concat("e:ReferenceList/e:DataReference", "[@URI='#", encryptedDataId, "']");
			XmlNode encryptedDataId2Node = sessionKeyNode.SelectSingleNode(query, xmlNamespaceManager);
			if (encryptedDataId2Node == null)
			{
				throw new EncryptionException ("Encrypted body id is not referenced in encrypted key.");
			}
		}

		/// <summary>
		/// Returns the EncryptionMethod Algorithm URI of the element, or throws when there is none;
		/// the caller decides which values are acceptable.
		/// </summary>
		private static string GetEncryptionMethodAlgorithm(XmlElement xmlElement, XmlNamespaceManager xmlNamespaceManager)
		{
			string query = "e:EncryptionMethod/@Algorithm";
			XmlNode methodNode = xmlElement.SelectSingleNode(query, xmlNamespaceManager);
			if (methodNode == null)
			{
				throw new EncryptionException("Encryption algorithm not found.");
			}

			return methodNode.Value;
		}

		/// <summary>
		/// Same lookup as GetEncryptionMethodAlgorithm, but the only value accepted is
		/// expectedAlgorithm, compared as an exact string.
		/// </summary>
		private static void CheckEncryptionMethod(XmlElement xmlElement, XmlNamespaceManager xmlNamespaceManager, string expectedAlgorithm)
		{
			string query = "e:EncryptionMethod/@Algorithm";
			XmlNode methodNode = xmlElement.SelectSingleNode(query, xmlNamespaceManager);
			if (methodNode == null)
			{
				throw new EncryptionException("Encryption algorithm not found.");
			}

			if (methodNode.Value != expectedAlgorithm)
			{
				throw new EncryptionException("Invalid encryption algorithm.");
			}
		}

		/// <summary>
		/// Accepts the EncryptedKey only if its KeyIdentifier declares the X509 subject key
		/// identifier type, Base64 encoding, and exactly one child node whose value equals the
		/// certificate's encoded identifier. This stops a key wrapped for another certificate from
		/// reaching the private-key decryption.
		/// </summary>
		private static void CheckEncryptionCertificate(XmlElement encryptedKey, XmlNamespaceManager xmlNamespaceManager, X509Certificate2 certificate)
		{
			string query = "ds:KeyInfo/wsse:SecurityTokenReference/wsse:KeyIdentifier";
			XmlNode keyIdentifierNode = encryptedKey.SelectSingleNode(query, xmlNamespaceManager);
			// KeyIdentifier is assumed present; only its attributes and content are checked for
			// absence.
			XmlAttribute valueTypeAttribute = keyIdentifierNode.Attributes["ValueType"];
			if (valueTypeAttribute == null)
			{
				throw new EncryptionException("ValueType attribute not defined.");
			}

			if (valueTypeAttribute.Value != "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509SubjectKeyIdentifier")
			{
				throw new EncryptionException("ValueType attribute has not the expected value.");
			}

			XmlAttribute encodingTypeAttribute = keyIdentifierNode.Attributes["EncodingType"];
			if (encodingTypeAttribute == null)
			{
				throw new EncryptionException("EncodingType not defined.");
			}

			if (encodingTypeAttribute.Value != "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary")
			{
				throw new EncryptionException("EncodingType attribute has not the expected value.");
			}

			// Exactly one child is required, so an empty element or mixed content is rejected
			// before FirstChild is read.
			if (keyIdentifierNode.ChildNodes.Count != 1)
			{
				throw new EncryptionException("Subject key identifier is not defined.");
			}

			var subjectKeyId = keyIdentifierNode.FirstChild.Value;
			var expectedSubjectKeyId = GetEncodedSubjectKeyId(certificate);

			if (subjectKeyId != expectedSubjectKeyId)
			{
				throw new EncryptionException("Subject key identifier has not the expected value.");
			}
		}

		/// <summary>
		/// Appends Timestamp, then BinarySecurityToken, to the Security header and puts a wsu:Id on
		/// Body. These ids are what SignMessageBody references, so this has to run before signing.
		/// </summary>
		private static void PrepareMessageForSignature(XmlDocument xmlMessage, X509Certificate2 certificate, XmlNamespaceManager xmlNamespaceManager, TimeSpan expirationDelay, out string timestampId, out string binarySecurityTokenId, out string bodyId)
		{
			timestampId = CreateAndAppendTimestamp(xmlMessage, xmlNamespaceManager, expirationDelay);
			binarySecurityTokenId = CreateAndAppendBinarySecurityToken(xmlMessage, certificate, xmlNamespaceManager);
			bodyId = AppendIdToBody(xmlMessage, xmlNamespaceManager);
		}

		/// <summary>
		/// Signs with the certificate's private key using RSA-SHA1 and exclusive canonicalization
		/// over two references, Timestamp and Body. The KeyInfo points to the BinarySecurityToken
		/// so a receiver can find the certificate inside the message. The Signature is appended
		/// last in the Security header.
		/// </summary>
		private static void SignMessageBody(XmlDocument xmlMessage, X509Certificate2 certificate, XmlNamespaceManager xmlNamespaceManager, string timestampId, string binarySecurityTokenId, string bodyId)
		{
			CustomIdSignedXml signedXml = new CustomIdSignedXml (xmlMessage)
			{
				SigningKey = certificate.PrivateKey
			};

			signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
			signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#";

			// Create KeyInfo node with reference on binary security token.
			XmlElement securityTokenReferenceNode = CreateSecurityTokenReferenceNodeForCertificate (xmlMessage, binarySecurityTokenId);
			KeyInfoNode keyInfoNode = new KeyInfoNode (securityTokenReferenceNode);
			signedXml.KeyInfo.AddClause(keyInfoNode);

			Reference timestampReference = new Reference
			{
				Uri = "#" + timestampId
			};

			// Each Reference URI is "#" plus a generated id; ComputeSignature resolves the id to
			// the element and digests it.
			signedXml.AddReference(timestampReference);

			Reference bodyReference = new Reference
			{
				Uri = "#" + bodyId
			};

			signedXml.AddReference(bodyReference);

			// Everything referenced must be in its final form before this call; any later change
			// to Timestamp or Body breaks verification.
			signedXml.ComputeSignature();
			
			// GetXml returns a node owned by another document, hence the import before appending.
			XmlNode xmlSignature = xmlMessage.ImportNode(signedXml.GetXml(), true);
			XmlElement securityNode = GetSecurityNode(xmlMessage, xmlNamespaceManager);

			securityNode.AppendChild(xmlSignature);
		}

		/// <summary>
		/// Appends wsu:Timestamp with Created and Expires, and returns its generated wsu:Id. Both
		/// times use local DateTime.Now written with their offset. For example, a Created of 10:00
		/// local with the default delay gives an Expires of 10:30 local, which CheckSignature
		/// converts to UTC before comparing.
		/// </summary>
		private static string CreateAndAppendTimestamp(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager, TimeSpan expirationDelay)
		{
			string timestampId = GenerateId ("Timestamp");
			DateTime creationTime = DateTime.Now;

			XmlElement securityNode = GetSecurityNode (xmlMessage, xmlNamespaceManager);

			// Create timestamp node: <wsu:Timestamp wsu:Id="Timestamp-fb430146-6ceb-4686-9e3f-9e579b18af81">
			XmlElement timestampElement = xmlMessage.CreateElement (XmlPrefix.WsUtility, "Timestamp", XmlNamespace.WsUtility);
			securityNode.AppendChild (timestampElement);

			XmlAttribute timestampIdAttribute = xmlMessage.CreateAttribute (XmlPrefix.WsUtility, "Id", XmlNamespace.WsUtility);
			timestampIdAttribute.Value = timestampId;
			timestampElement.Attributes.Append (timestampIdAttribute);

			// Create creationTime node: <wsu:Created>2012-11-02T15:52:34.661Z</wsu:Created>
			XmlElement creationTimeElement = xmlMessage.CreateElement (XmlPrefix.WsUtility, "Created", XmlNamespace.WsUtility);
			string encodedCreationTimeStr = XmlConvert.ToString(creationTime, XmlDateTimeSerializationMode.RoundtripKind);

			XmlText encodedCreationTime = xmlMessage.CreateTextNode (encodedCreationTimeStr);
			creationTimeElement.AppendChild (encodedCreationTime);
			timestampElement.AppendChild (creationTimeElement);

			// Create expirationTime node: <wsu:Expires>2012-11-02T16:10:23.428Z</wsu:Expires>
			XmlElement expirationTimeElement = xmlMessage.CreateElement (XmlPrefix.WsUtility, "Expires", XmlNamespace.WsUtility);
			DateTime expirationTime = creationTime.Add (expirationDelay);
			string encodedExpirationTimeStr = XmlConvert.ToString(expirationTime, XmlDateTimeSerializationMode.RoundtripKind);

			XmlText encodedExpirationTime = xmlMessage.CreateTextNode (encodedExpirationTimeStr);
			expirationTimeElement.AppendChild (encodedExpirationTime);
			timestampElement.AppendChild (expirationTimeElement);

			return timestampId;
		}

		/// <summary>
		/// Appends a wsse:BinarySecurityToken holding the certificate's DER encoding in Base64,
		/// tagged as X509v3, and returns its wsu:Id for the signature KeyInfo to reference.
		/// Exporting as Cert writes only the public certificate, without the private key.
		/// </summary>
		private static string CreateAndAppendBinarySecurityToken(XmlDocument xmlMessage, X509Certificate2 certificate, XmlNamespaceManager xmlNamespaceManager)
		{
			string binarySecurityTokenId = GenerateId ("BST");

			XmlElement securityNode = GetSecurityNode(xmlMessage, xmlNamespaceManager);

			XmlElement binarySecurityTokenElement = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "BinarySecurityToken", XmlNamespace.WsSecurity);
			securityNode.AppendChild(binarySecurityTokenElement);

			XmlAttribute valueTypeAttribute = xmlMessage.CreateAttribute("ValueType");
			valueTypeAttribute.Value = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
			binarySecurityTokenElement.Attributes.Append(valueTypeAttribute);

			XmlAttribute encodingTypeAttribute = xmlMessage.CreateAttribute("EncodingType");
			encodingTypeAttribute.Value = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
			binarySecurityTokenElement.Attributes.Append(encodingTypeAttribute);

			XmlAttribute binarySecurityTokenIdAttribute = xmlMessage.CreateAttribute(XmlPrefix.WsUtility, "Id", XmlNamespace.WsUtility);
			binarySecurityTokenIdAttribute.Value = binarySecurityTokenId;
			binarySecurityTokenElement.Attributes.Append(binarySecurityTokenIdAttribute);

			byte[] x509Content = certificate.Export(X509ContentType.Cert);
			string encodedX509Content = Convert.ToBase64String(x509Content);
			XmlText encodedX509ContentNode = xmlMessage.CreateTextNode(encodedX509Content);
			binarySecurityTokenElement.AppendChild(encodedX509ContentNode);

			return binarySecurityTokenId;
		}

		/// <summary>
		/// Sets a generated wsu:Id on Body so the signature can reference it. Appending an
		/// attribute with the same qualified name replaces one that is already there.
		/// </summary>
		private static string AppendIdToBody(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			string bodyId = GenerateId ("Body");

			XmlElement bodyElement = GetBodyNode(xmlMessage, xmlNamespaceManager);
			XmlAttribute bodyIdAttribute = xmlMessage.CreateAttribute(XmlPrefix.WsUtility, "Id", XmlNamespace.WsUtility);

			bodyIdAttribute.Value = bodyId;
			bodyElement.Attributes.Append(bodyIdAttribute);

			return bodyId;
		}

		/// <summary>
		/// Builds a SecurityTokenReference whose Reference URI is "#" plus the given id. It is used
		/// in EncryptedData KeyInfo to point at the EncryptedKey.
		/// </summary>
		private static XmlElement CreateSecurityTokenReferenceNodeForSessionKey(XmlDocument xmlMessage, string id)
		{
			XmlElement wsSecuritySecurityTokenReferenceNode = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "SecurityTokenReference", XmlNamespace.WsSecurity);
			XmlElement wsSecurityReferenceNode = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "Reference", XmlNamespace.WsSecurity);

			wsSecuritySecurityTokenReferenceNode.AppendChild(wsSecurityReferenceNode);

			XmlAttribute uriAttribute1 = xmlMessage.CreateAttribute("URI");
			uriAttribute1.Value = "#" + id;
			wsSecurityReferenceNode.Attributes.Append(uriAttribute1);

			return wsSecuritySecurityTokenReferenceNode;
		}

		/// <summary>
		/// Like CreateSecurityTokenReferenceNodeForSessionKey, but also marks the Reference with
		/// the X509v3 ValueType, since it points at the BinarySecurityToken holding the
		/// certificate.
		/// </summary>
		private static XmlElement CreateSecurityTokenReferenceNodeForCertificate(XmlDocument xmlMessage, string id)
		{
			XmlElement wsSecuritySecurityTokenReferenceNode = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "SecurityTokenReference", XmlNamespace.WsSecurity);
			XmlElement wsSecurityReferenceNode = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "Reference", XmlNamespace.WsSecurity);

			wsSecuritySecurityTokenReferenceNode.AppendChild(wsSecurityReferenceNode);

			XmlAttribute uriAttribute1 = xmlMessage.CreateAttribute("URI");
			uriAttribute1.Value = "#" + id;
			wsSecurityReferenceNode.Attributes.Append(uriAttribute1);

			XmlAttribute uriAttribute2 = xmlMessage.CreateAttribute("ValueType");
			uriAttribute2.Value = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
			wsSecurityReferenceNode.Attributes.Append(uriAttribute2);

			return wsSecuritySecurityTokenReferenceNode;
		}

		/// <summary>
		/// Writes the document to memory and loads it into a new XmlDocument. Disposing the writer
		/// flushes it before the stream is rewound. PreserveWhitespace keeps whitespace text nodes,
		/// so the reloaded content matches what was written. The caller receives a different
		/// instance.
		/// </summary>
		private static XmlDocument SerializeAndDeserialize(XmlDocument xmlDocument)
		{
			var stream = new System.IO.MemoryStream();
			using (XmlWriter xmlStreamWriter = XmlWriter.Create(stream))
			{
				xmlDocument.Save(xmlStreamWriter);
			}

			stream.Position = 0;

			xmlDocument = new XmlDocument ();
			xmlDocument.PreserveWhitespace = true;
			xmlDocument.Load(stream);

			return xmlDocument;
		}

		/// <summary>
		/// Maps the prefixes used in this file's XPath queries to their namespace URIs. Queries
		/// match by URI, so a message may use any prefix in its own markup. The manager shares the
		/// document's NameTable and must be rebuilt for another document.
		/// </summary>
		private static XmlNamespaceManager CreateXmlNamespaceManager(XmlDocument xmlMessage)
		{
			XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(xmlMessage.NameTable);

			xmlNamespaceManager.AddNamespace("ds", XmlNamespace.DigitalSignature);
			xmlNamespaceManager.AddNamespace("soapenv", XmlNamespace.SoapEnvelope);
			xmlNamespaceManager.AddNamespace("wsse", XmlNamespace.WsSecurity);
			xmlNamespaceManager.AddNamespace("wsu", XmlNamespace.WsUtility);
			xmlNamespaceManager.AddNamespace("e", XmlNamespace.XmlEncoding);

			return xmlNamespaceManager;
		}

		/// <summary>
		/// The query is absolute, so the result is null unless the root element is a SOAP Envelope.
		/// GetHeader and GetBodyNode use the result without a null check.
		/// </summary>
		private static XmlElement GetEnvelope(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			string query = "/soapenv:Envelope";
			XmlNode envelopeNode = xmlMessage.SelectSingleNode(query, xmlNamespaceManager);
			return (XmlElement) envelopeNode;
		}

		private static XmlElement GetHeader(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			XmlElement envelopeNode = GetEnvelope(xmlMessage, xmlNamespaceManager);
			
			string query = "soapenv:Header";
			XmlNode headerNode = envelopeNode.SelectSingleNode(query, xmlNamespaceManager);
			return (XmlElement) headerNode;
		}

		/// <summary>
		/// Returns null when Header has no wsse:Security, which CheckSignature and
		/// CreateSecurityNodeIdNotDefined rely on. The Header itself must exist.
		/// </summary>
		private static XmlElement GetSecurityNode(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			XmlElement headerElement = GetHeader(xmlMessage, xmlNamespaceManager);

			string query = "wsse:Security";
			XmlNode securityNode = headerElement.SelectSingleNode(query, xmlNamespaceManager);
			return (XmlElement) securityNode;
		}

		private static XmlElement GetBodyNode(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			XmlElement envelopeNode = GetEnvelope(xmlMessage, xmlNamespaceManager);

			string query = "soapenv:Body";
			XmlNode bodyNode = envelopeNode.SelectSingleNode(query, xmlNamespaceManager);
			return (XmlElement) bodyNode;
		}

		/// <summary>
		/// Looks only at direct children of Body, where EncryptBody puts the EncryptedData; null
		/// means the Body is not encrypted.
		/// </summary>
		private static XmlElement GetEncryptedDataNode(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			XmlElement bodyNode = GetBodyNode(xmlMessage, xmlNamespaceManager);

			string query = "e:EncryptedData";
			XmlNode encryptedDataNode = bodyNode.SelectSingleNode(query, xmlNamespaceManager);
			return (XmlElement) encryptedDataNode;
		}

		/// <summary>
		/// Matches the EncryptedKey by its plain Id attribute among direct children of the Security
		/// header; null when none matches.
		/// </summary>
		private static XmlElement GetSessionKeyNode(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager, string sessionKeyId)
		{
			XmlElement securityNode = GetSecurityNode(xmlMessage, xmlNamespaceManager);

			string query = string.Concat("e:EncryptedKey[@Id='", sessionKeyId, "']");
			XmlNode sessionKeyNode = securityNode.SelectSingleNode(query, xmlNamespaceManager);
			return (XmlElement) sessionKeyNode;
		}

		/// <summary>
		/// Returns the existing wsse:Security header, or creates one in Header with
		/// s:mustUnderstand set to "1". The s prefix is bound to the SOAP envelope namespace, the
		/// same URI as soapenv, so lookups treat both alike.
		/// </summary>
		private static XmlElement CreateSecurityNodeIdNotDefined(XmlDocument xmlMessage, XmlNamespaceManager xmlNamespaceManager)
		{
			XmlElement securityNode = GetSecurityNode(xmlMessage, xmlNamespaceManager);
			if (securityNode == null)
			{
				securityNode = xmlMessage.CreateElement(XmlPrefix.WsSecurity, "Security", XmlNamespace.WsSecurity);

				XmlElement headerElement = GetHeader(xmlMessage, xmlNamespaceManager);
				headerElement.AppendChild(securityNode);

				XmlAttribute mustUnderstandAttribute = xmlMessage.CreateAttribute("s", "mustUnderstand", XmlNamespace.SoapEnvelope);
				mustUnderstandAttribute.Value = "1";
				securityNode.Attributes.Append(mustUnderstandAttribute);
			}

			return securityNode;
		}

		private static string GenerateId(string prefix)
		{
			// Joins the prefix and a new GUID, for example "BST-" followed by 36 GUID characters,
			// giving a fresh id on every call so ids do not collide within a message.
			return prefix + "-" + Guid.NewGuid().ToString();
		}

		private static void RemoveAllChildren(XmlElement xmlElement)
		{
			XmlNode nextNode;
			// NextSibling is saved before removal because a removed node no longer links to its
			// former siblings.
			for (XmlNode currentNode = xmlElement.FirstChild; currentNode != null; currentNode = nextNode)
			{
				nextNode = currentNode.NextSibling;
				xmlElement.RemoveChild(currentNode);
			}
		}

		/// <summary>
		/// The expiry used by Sign when no delay is given: Expires is Created plus 30 minutes.
		/// </summary>
		private static readonly TimeSpan DefaultExpirationDelay = TimeSpan.FromMinutes (30);

		private static class XmlConstant
		{
			/// <summary>
			/// Certificate extension OID 2.5.29.14 (see http://tools.ietf.org/html/rfc3280#section-8.2)
			/// </summary>
			public const string SubjectKeyIdOid = "2.5.29.14";
		}

		/// <summary>
		/// Namespace URIs used both to create elements and to resolve the XPath prefixes in
		/// CreateXmlNamespaceManager.
		/// </summary>
		private static class XmlNamespace
		{
			public const string SoapEnvelope = "http://schemas.xmlsoap.org/soap/envelope/";
			
			/// <summary>
			/// See http://www.w3.org/TR/xmldsig-core/#sec-KeyInfo
			/// </summary>
			public const string DigitalSignature = "http://www.w3.org/2000/09/xmldsig#";

			/// <summary>
			/// See http://www.w3.org/TR/xmlenc-core/
			/// </summary>
			public const string XmlEncoding = "http://www.w3.org/2001/04/xmlenc#";

			public const string WsUtility = "http://docs.oasis-open.org/wss/2004/01/" +
				"oasis-200401-wss-wssecurity-utility-1.0.xsd";

			public const string WsSecurity = "http://docs.oasis-open.org/wss/2004/01/" +
				"oasis-200401-wss-wssecurity-secext-1.0.xsd";

			/// <summary>
			/// See: http://docs.oasis-open.org/wss/2004/01/
			/// oasis-200401-wss-soap-message-security-1.0.pdf
			/// </summary>
			public const string WsSoapMessageSecurity = "http://docs.oasis-open.org/wss/2004/01/" +
				"oasis-200401-wss-soap-message-security-1.0";

			/// <summary>
			/// See: http://docs.oasis-open.org/wss/oasis-wss-x509-token-profile-1.0.html
			/// </summary>
			public const string X509TokenProfile = "http://docs.oasis-open.org/wss/2004/01/" +
				"oasis-200401-wss-x509-token-profile-1.0";
		}

		/// <summary>
		/// Prefixes written on elements this class creates. Lookups go through namespace URIs, so
		/// these matter only for the output markup.
		/// </summary>
		private static class XmlPrefix
		{
			public const string SoapEnvelope = "soapenv";

			/// <summary>
			/// See W3C recommendation for XML digital signatures: http://www.w3.org/TR/xmldsig-core/.
			/// </summary>
			public const string DigitalSignature = "ds";

			/// <summary>
			/// See W3C recommendation for XML encryption: http://www.w3.org/TR/xmlenc-core
			/// </summary>
			public const string XmlEncoding = "e";

			public const string WsUtility = "wsu";

			public const string WsSecurity = "wsse";
		}
	}
}
