// Stand-in for Microsoft.Web.Services3 (WSE 3.0): WS-Security sign/encrypt with X509 tokens, only the members the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Microsoft.Web.Services3.Design;
using Microsoft.Web.Services3.Security;
using Microsoft.Web.Services3.Security.Tokens;
using Microsoft.Web.Services3.Security.X509;

namespace Microsoft.Web.Services3.Security.X509
{
	public static class X509Util
	{
		/// <summary>Returns the first certificate of the store that matches, or null.</summary>
		public static X509Certificate2 FindCertificate(StoreLocation location, StoreName name, X509FindType findType, object findValue)
		{
			var store = new X509Store (name, location);
			store.Open (OpenFlags.ReadOnly);
			try
			{
				var found = store.Certificates.Find (findType, findValue, false);
				return found.Count > 0 ? found[0] : null;
			}
			finally
			{
				store.Close ();
			}
		}
	}
}

namespace Microsoft.Web.Services3.Security.Tokens
{
	public abstract class SecurityToken
	{
	}

	public class X509SecurityToken : SecurityToken
	{
		/// <summary>A token whose certificate holds its private key can decrypt what is sent to it.</summary>
		public X509SecurityToken(X509Certificate2 certificate)
		{
			this.Certificate = certificate;

			if (certificate != null && certificate.HasPrivateKey)
			{
				// Every token built from a certificate that has a private key is kept in a
				// process-wide table by thumbprint, and ReceiveSecurityFilter searches this table
				// before the CurrentUser personal store. WSE itself has no such table and finds
				// decryption keys through its configured token managers.
				X509SecurityToken.privateKeys[certificate.Thumbprint] = certificate;
			}
		}

		internal static X509Certificate2 FindPrivateKey(string thumbprint)
		{
			X509SecurityToken.privateKeys.TryGetValue (thumbprint, out var certificate);
			return certificate;
		}

		private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, X509Certificate2> privateKeys = new System.Collections.Concurrent.ConcurrentDictionary<string, X509Certificate2> ();

		public X509Certificate2 Certificate { get; }

		/// <summary>The SHA-1 thumbprint of the certificate, in base64.</summary>
		public KeyIdentifier KeyIdentifier
		{
			get
			{
				return new KeyIdentifier (Convert.ToBase64String (this.Certificate.GetCertHash ()));
			}
		}
	}

	public class EncryptedKeyToken : SecurityToken
	{
		public EncryptedKeyToken(XmlElement element)
		{
			this.Element = element;
		}

		public XmlElement Element { get; }
	}

	public class EncryptedKeyTokenManager
	{
		/// <summary>An encrypted key must name its algorithm, its key and carry a cipher value.</summary>
		public void VerifyToken(SecurityToken token)
		{
			var element = (token as EncryptedKeyToken)?.Element;
			var nsmgr = WsSecurity.CreateNamespaceManager (element?.OwnerDocument);

			if (element == null
				|| element.SelectSingleNode ("e:EncryptionMethod/@Algorithm", nsmgr) == null
				|| element.SelectSingleNode ("ds:KeyInfo/wsse:SecurityTokenReference/wsse:KeyIdentifier", nsmgr) == null
				|| element.SelectSingleNode ("e:CipherData/e:CipherValue", nsmgr) == null)
			{
				throw new System.Security.SecurityException ("Invalid encrypted key token");
			}
		}
	}
}

namespace Microsoft.Web.Services3.Security
{
	public class KeyIdentifier
	{
		public KeyIdentifier(string identifier)
		{
			this.Identifier = identifier;
		}

		public string Identifier { get; }
	}

	public class SecurityTokenReference
	{
		public SecurityTokenReference(XmlElement element)
		{
			var node = element.SelectSingleNode ("wsse:KeyIdentifier", WsSecurity.CreateNamespaceManager (element.OwnerDocument));
			if (node != null)
			{
				this.KeyIdentifier = new KeyIdentifier (node.InnerText.Trim ());
			}
		}

		public KeyIdentifier KeyIdentifier { get; set; }

		public XmlElement GetXml(XmlDocument document)
		{
			return WsSecurity.CreateKeyIdentifierReference (document, this.KeyIdentifier.Identifier);
		}
	}

	public class SignatureReference
	{
		public SignatureReference(XmlElement targetElement)
		{
			this.TargetElement = targetElement;
		}

		public XmlElement TargetElement { get; }
	}

	public class SignedInfo
	{
		public ArrayList References { get; } = new ArrayList ();
	}

	public class MessageSignature
	{
		public MessageSignature(X509SecurityToken signingToken)
		{
			this.SigningToken = signingToken;
		}

		public SignedInfo SignedInfo { get; } = new SignedInfo ();
		public X509SecurityToken SigningToken { get; }
	}

	/// <summary>The security header of a received message once decrypted and checked.</summary>
	public class Security
	{
		public List<object> Elements { get; } = new List<object> ();
	}

	/// <summary>
	/// Decrypts the message with a private key found in the user's personal store, checks every
	/// signature, then lets the subclass judge the result.
	/// </summary>
	public abstract class ReceiveSecurityFilter : SoapFilter
	{
		protected ReceiveSecurityFilter(string serviceActor, bool isClient)
		{
			this.serviceActor = serviceActor;
			this.isClient = isClient;
		}

		public override SoapFilterResult ProcessMessage(SoapEnvelope envelope)
		{
			// Unsecure never checks the timestamp's Created or Expires values, so messages are
			// accepted at any age, unlike WSE, which rejects them outside its time tolerance. When
			// the message has no Security header, Unsecure returns null, and that null is what
			// ValidateMessageSecurity receives.
			var security = WsSecurity.Unsecure (envelope, id => X509SecurityToken.FindPrivateKey (WsSecurity.ToThumbprint (id)) ?? X509Util.FindCertificate (StoreLocation.CurrentUser, StoreName.My, X509FindType.FindByThumbprint, WsSecurity.ToThumbprint (id)));
			this.ValidateMessageSecurity (envelope, security);

			// The header is consumed here, so the proxy does not meet a mustUnderstand header.
			var header = envelope.SelectSingleNode ("/soapenv:Envelope/soapenv:Header/wsse:Security", WsSecurity.CreateNamespaceManager (envelope));
			header?.ParentNode.RemoveChild (header);

			return SoapFilterResult.Continue;
		}

		public abstract void ValidateMessageSecurity(SoapEnvelope envelope, Security security);

		/// <summary>
		/// serviceActor and isClient are stored but never read, so the header at
		/// Envelope/Header/Security is taken whatever its actor, whereas WSE selects the header
		/// addressed to the given actor.
		/// </summary>
		private readonly string serviceActor;
		private readonly bool isClient;
	}

	/// <summary>Signs body and timestamp with the client token and encrypts the body for the service token.</summary>
	public class SendSecurityFilter : SoapFilter
	{
		/// <summary>
		/// In WSE, SendSecurityFilter is abstract, takes an actor and a client flag, and leaves the
		/// work to a SecureMessage override. This one takes the tokens instead and does the
		/// securing itself.
		/// </summary>
		public SendSecurityFilter(X509SecurityToken clientToken, X509SecurityToken serviceToken)
		{
			this.clientToken = clientToken;
			this.serviceToken = serviceToken;
		}

		public override SoapFilterResult ProcessMessage(SoapEnvelope envelope)
		{
			WsSecurity.Secure (envelope, this.clientToken.Certificate, this.serviceToken.Certificate);
			return SoapFilterResult.Continue;
		}

		private readonly X509SecurityToken clientToken;
		private readonly X509SecurityToken serviceToken;
	}

	/// <summary>
	/// The WS-Security 1.0 work shared by the filters (and by the service stand-in): a timestamp,
	/// the sender's certificate as binary token, an RSA-SHA1 signature over body and timestamp,
	/// the body content encrypted with AES-256 under a key wrapped with RSA-OAEP.
	/// </summary>
	public static class WsSecurity
	{
		public const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		public const string Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
		public const string Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
		private const string X509v3 = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
		private const string Base64 = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
		private const string Thumbprint = "http://docs.oasis-open.org/wss/oasis-wss-soap-message-security-1.1#ThumbprintSHA1";

		public static XmlNamespaceManager CreateNamespaceManager(XmlDocument document)
		{
			var nsmgr = new XmlNamespaceManager (document?.NameTable ?? new NameTable ());
			nsmgr.AddNamespace ("soapenv", Soap);
			nsmgr.AddNamespace ("wsse", Wsse);
			nsmgr.AddNamespace ("wsu", Wsu);
			nsmgr.AddNamespace ("ds", SignedXml.XmlDsigNamespaceUrl);
			nsmgr.AddNamespace ("e", EncryptedXml.XmlEncNamespaceUrl);
			return nsmgr;
		}

		public static string ToThumbprint(string keyIdentifier)
		{
			return BitConverter.ToString (Convert.FromBase64String (keyIdentifier)).Replace ("-", "");
		}

		public static XmlElement CreateKeyIdentifierReference(XmlDocument document, string identifier)
		{
			var reference = document.CreateElement ("wsse", "SecurityTokenReference", Wsse);
			var keyIdentifier = document.CreateElement ("wsse", "KeyIdentifier", Wsse);
			keyIdentifier.SetAttribute ("ValueType", Thumbprint);
			keyIdentifier.SetAttribute ("EncodingType", Base64);
			keyIdentifier.InnerText = identifier;
			reference.AppendChild (keyIdentifier);
			return reference;
		}

		public static void Secure(XmlDocument envelope, X509Certificate2 signingCertificate, X509Certificate2 encryptionCertificate)
		{
			var nsmgr = WsSecurity.CreateNamespaceManager (envelope);
			var root = envelope.DocumentElement;
			var body = (XmlElement) root.SelectSingleNode ("soapenv:Body", nsmgr);
			var header = (XmlElement) root.SelectSingleNode ("soapenv:Header", nsmgr);

			if (header == null)
			{
				header = envelope.CreateElement ("soap", "Header", Soap);
				root.InsertBefore (header, body);
			}

			var security = envelope.CreateElement ("wsse", "Security", Wsse);
			security.SetAttribute ("mustUnderstand", Soap, "1");
			header.AppendChild (security);

			var timestamp = envelope.CreateElement ("wsu", "Timestamp", Wsu);
			WsSecurity.SetId (timestamp, "Timestamp");
			WsSecurity.AppendText (timestamp, "Created", DateTime.UtcNow);
			WsSecurity.AppendText (timestamp, "Expires", DateTime.UtcNow.AddMinutes (5));
			security.AppendChild (timestamp);

			var token = envelope.CreateElement ("wsse", "BinarySecurityToken", Wsse);
			var tokenId = WsSecurity.SetId (token, "Token");
			token.SetAttribute ("ValueType", X509v3);
			token.SetAttribute ("EncodingType", Base64);
			token.InnerText = Convert.ToBase64String (signingCertificate.RawData);
			security.AppendChild (token);

			var bodyId = WsSecurity.SetId (body, "Body");
			var timestampId = timestamp.GetAttribute ("Id", Wsu);

			// Parsed again so that the namespace declarations the serializer adds are part of
			// what gets signed, as the receiver will see them.
			envelope.LoadXml (envelope.OuterXml);
			body = (XmlElement) envelope.DocumentElement.SelectSingleNode ("soapenv:Body", nsmgr);
			security = (XmlElement) WsSecurity.FindById (envelope, timestampId).ParentNode;

			var signed = new WsuSignedXml (envelope);
			signed.SigningKey = signingCertificate.PrivateKey;
			signed.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
			signed.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;
			foreach (var id in new[] { bodyId, timestampId })
			{
				var reference = new Reference ("#" + id);
				reference.DigestMethod = SignedXml.XmlDsigSHA1Url;
				reference.AddTransform (new XmlDsigExcC14NTransform ());
				signed.AddReference (reference);
			}
			var tokenReference = envelope.CreateElement ("wsse", "SecurityTokenReference", Wsse);
			var tokenUri = envelope.CreateElement ("wsse", "Reference", Wsse);
			tokenUri.SetAttribute ("URI", "#" + tokenId);
			tokenUri.SetAttribute ("ValueType", X509v3);
			tokenReference.AppendChild (tokenUri);
			signed.KeyInfo = new KeyInfo ();
			signed.KeyInfo.AddClause (new KeyInfoNode (tokenReference));
			signed.ComputeSignature ();
			var signature = (XmlElement) envelope.ImportNode (signed.GetXml (), true);

			if (encryptionCertificate != null)
			{
				using (var aes = new RijndaelManaged { KeySize = 256, Mode = CipherMode.CBC })
				{
					var data = new EncryptedData
					{
						Type = EncryptedXml.XmlEncElementContentUrl,
						Id = "EncData-" + Guid.NewGuid ().ToString ("N"),
						EncryptionMethod = new EncryptionMethod (EncryptedXml.XmlEncAES256Url),
						CipherData = new CipherData (new EncryptedXml ().EncryptData (body, aes, true)),
					};

					var key = new EncryptedKey
					{
						EncryptionMethod = new EncryptionMethod (EncryptedXml.XmlEncRSAOAEPUrl),
						CipherData = new CipherData (EncryptedXml.EncryptKey (aes.Key, (RSA) encryptionCertificate.PublicKey.Key, true)),
					};
					key.KeyInfo.AddClause (new KeyInfoNode (WsSecurity.CreateKeyIdentifierReference (envelope, Convert.ToBase64String (encryptionCertificate.GetCertHash ()))));
					key.AddReference (new DataReference ("#" + data.Id));

					security.AppendChild (envelope.ImportNode (key.GetXml (), true));
					EncryptedXml.ReplaceElement (body, data, true);
				}
			}

			security.AppendChild (signature);
		}

		/// <summary>
		/// Decrypts what the encrypted keys reference, with the certificate that resolve finds for
		/// their key identifier, and checks each signature against the token it references.
		/// Returns null when the message has no security header.
		/// </summary>
		public static Security Unsecure(XmlDocument envelope, Func<string, X509Certificate2> resolve)
		{
			var nsmgr = WsSecurity.CreateNamespaceManager (envelope);
			var header = (XmlElement) envelope.SelectSingleNode ("/soapenv:Envelope/soapenv:Header/wsse:Security", nsmgr);

			if (header == null)
			{
				return null;
			}

			foreach (XmlElement keyElement in header.SelectNodes ("e:EncryptedKey", nsmgr))
			{
				var identifier = keyElement.SelectSingleNode ("ds:KeyInfo/wsse:SecurityTokenReference/wsse:KeyIdentifier", nsmgr).InnerText.Trim ();
				var certificate = resolve (identifier);

				if (certificate == null || !certificate.HasPrivateKey)
				{
					throw new System.Security.SecurityException ("No private key for the encrypted key " + identifier);
				}

				var key = new EncryptedKey ();
				key.LoadXml (keyElement);
				var secret = EncryptedXml.DecryptKey (key.CipherData.CipherValue, (RSA) certificate.PrivateKey, true);

				foreach (DataReference dataReference in key.ReferenceList)
				{
					var dataElement = WsSecurity.FindById (envelope, dataReference.Uri.TrimStart ('#'));
					var data = new EncryptedData ();
					data.LoadXml (dataElement);
					using (var aes = new RijndaelManaged { KeySize = 256, Mode = CipherMode.CBC, Key = secret })
					{
						var encrypted = new EncryptedXml (envelope);
						encrypted.ReplaceData (dataElement, encrypted.DecryptData (data, aes));
					}
				}
			}

			var security = new Security ();

			foreach (XmlElement signatureElement in header.SelectNodes ("ds:Signature", nsmgr))
			{
				var tokenUri = ((XmlElement) signatureElement.SelectSingleNode ("ds:KeyInfo/wsse:SecurityTokenReference/wsse:Reference", nsmgr)).GetAttribute ("URI");
				var certificate = new X509Certificate2 (Convert.FromBase64String (WsSecurity.FindById (envelope, tokenUri.TrimStart ('#')).InnerText.Trim ()));
				var signed = new WsuSignedXml (envelope);
				signed.LoadXml (signatureElement);

				if (!signed.CheckSignature (certificate.PublicKey.Key))
				{
					throw new System.Security.SecurityException ("The message signature is not valid");
				}

				var signature = new MessageSignature (new X509SecurityToken (certificate));
				foreach (Reference reference in signed.SignedInfo.References)
				{
					signature.SignedInfo.References.Add (new SignatureReference (WsSecurity.FindById (envelope, reference.Uri.TrimStart ('#'))));
				}
				security.Elements.Add (signature);
			}

			return security;
		}

		private static string SetId(XmlElement element, string prefix)
		{
			var id = prefix + "-" + Guid.NewGuid ().ToString ("N");
			var attribute = element.OwnerDocument.CreateAttribute ("wsu", "Id", Wsu);
			attribute.Value = id;
			element.Attributes.Append (attribute);
			return id;
		}

		private static void AppendText(XmlElement parent, string name, DateTime value)
		{
			var element = parent.OwnerDocument.CreateElement ("wsu", name, Wsu);
			element.InnerText = XmlConvert.ToString (value, XmlDateTimeSerializationMode.Utc);
			parent.AppendChild (element);
		}

		internal static XmlElement FindById(XmlDocument document, string id)
		{
			foreach (XmlElement element in document.SelectNodes ("//*[@*[local-name()='Id']]"))
			{
				if (element.GetAttribute ("Id", Wsu) == id || element.GetAttribute ("Id") == id)
				{
					return element;
				}
			}

			return null;
		}

		/// <summary>Resolves the wsu:Id references, which the base class does not know.</summary>
		private sealed class WsuSignedXml : SignedXml
		{
			public WsuSignedXml(XmlDocument document)
				: base (document)
			{
			}

			public override XmlElement GetIdElement(XmlDocument document, string idValue)
			{
				return WsSecurity.FindById (document, idValue) ?? base.GetIdElement (document, idValue);
			}
		}
	}
}

namespace Microsoft.Web.Services3.Design
{
	/// <summary>Client side of the mutual certificate 1.0 profile: sign with the client token, encrypt for the service token.</summary>
	public class MutualCertificate10Assertion : SecurityPolicyAssertion
	{
		public X509SecurityToken ClientToken { get; set; }
		public X509SecurityToken ServiceToken { get; set; }

		public override SoapFilter CreateClientOutputFilter(FilterCreationContext context)
		{
			return new SendSecurityFilter (this.ClientToken, this.ServiceToken);
		}

		/// <summary>
		/// Returns null, so replies are neither decrypted nor verified on the client, whereas WSE's
		/// assertion also supplies a receive filter here.
		/// </summary>
		public override SoapFilter CreateClientInputFilter(FilterCreationContext context)
		{
			return null;
		}

		/// <summary>
		/// The service side gets no filters from this stub, unlike WSE, where the assertion also
		/// secures the service's input and output.
		/// </summary>
		public override SoapFilter CreateServiceInputFilter(FilterCreationContext context)
		{
			return null;
		}

		public override SoapFilter CreateServiceOutputFilter(FilterCreationContext context)
		{
			return null;
		}
	}
}
