/*
 * Sends a string payload to the service described by the engine's context, or only prepares it
 * when offline. A request is wrapped in SOAP, optionally signed with the client certificate and
 * encrypted with the server certificate, and optionally saved to a file. A response is decrypted,
 * saved, checked for a signature and unwrapped. The same steps run in non-strict mode on an error
 * body, to turn a SOAP fault into the engine's own exception. Every setting is fixed by the
 * constructor, so one instance always applies the same security choices.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Quanotra.Diagnostics;
using Quanotra.Net;
using Quanotra.Security;
using Quanotra.Xml;
using Quanotra.Xml.Soap;

namespace Quanotra.Brirelio.Net
{
	public sealed class BrirelioWebService : IBrirelioWebService
	{
		/// <summary>
		/// isOffline picks the path taken by Call; a null requestFile or responseFile turns off
		/// saving in that direction.
		/// </summary>
		public BrirelioWebService(
			IBrirelioEngine engine,
			bool useSignature,
			bool useEncryption,
			bool isOffline,
			FileInfo requestFile,
			FileInfo responseFile)
		{
			this.engine = engine;
			this.useSignature = useSignature;
			this.useEncryption = useEncryption;
			this.isOffline = isOffline;
			this.requestFile = requestFile;
			this.responseFile = responseFile;
		}

		public IBrirelioWebServiceContext Context
		{
			get { return this.engine.Context; }
		}
		public IRequestConfiguration RequestConfiguration
		{
			get { return this.engine; }
		}

		/// <summary>
		/// Offline mode only builds the request, saving it if requestFile is set, and returns null;
		/// online mode returns the response payload with encryption, signature and envelope
		/// removed.
		/// </summary>
		[Obsolete("WARNING: validate request before and after using this method (validation has been commented out to avoid a dependency on the model)")]
		public string Call(string requestData)
		{
			string responseData = null;

			if (this.isOffline == true)
			{
				this.CallOffline (requestData);
			}
			else
			{
				responseData = this.CallOnline (requestData);
			}

			return responseData;
		}
	
		private bool IsSignatureEnabled()
		{
			return this.useSignature;
		}
		private bool IsEncryptionEnabled()
		{
			return this.useEncryption;
		}
		private bool IsRequestLoggingEnabled()
		{
			return this.requestFile != null;
		}
		private bool IsResponseLoggingEnabled()
		{
			return this.responseFile != null;
		}

		private string CallOnline(string requestData)
		{
			Log.Instance.Write (() => "Start of online call");
			
			try
			{
				var xmlMessage = this.CreateXmlRequest (requestData);
				var text = xmlMessage.AsText ();

				// A new WebService is made per call; it posts to the context Uri, which may
				// already point at the distributor from the environment variable.
				var service = new WebService (this.Context.Uri);
				var responseMessage = service.Call (text);
				var responseData = this.GetResponseData (responseMessage);
					
				return responseData;
			}
			catch (WebServiceException exception)
			{
				// If no fault can be read, the original WebServiceException is rethrown with
				// throw; so its stack trace is kept.
				var soapFaultException = this.ToSoapFaultException (exception);
				if (soapFaultException == null)
				{
					throw;
				}
				else
				{
					// The engine turns the parsed fault into its own exception type.
					throw this.engine.ToBrirelioException (soapFaultException);
				}
			}
			finally
			{
				Log.Instance.Write (() => "End of online call");
			}
		}

		private FileInfo CallOffline(string requestData)
		{
			Log.Instance.Write (() => "Start of offline call");
			
			try
			{
				// saveEncrypted makes the saved file hold the encrypted form, which is what an
				// offline request must contain; the document itself is not sent anywhere.
				var document = this.CreateXmlRequest (requestData, saveEncrypted: true);
				
				return this.requestFile;
			}
			finally
			{
				Log.Instance.Write (() => "End of offline call");
			}
		}

		/// <summary>
		/// Signing always happens before encryption, so the signature covers the clear SOAP
		/// message.
		/// </summary>
		private XmlDocument CreateXmlRequest(string requestData, bool saveEncrypted = false)
		{
			Log.Instance.Write (() => "Raw request data:\n" + requestData);
			var xmlMessage = requestData.ToXmlDocument ();
			xmlMessage.PrependXmlDeclaration ();
			xmlMessage.AddSoapHeaderAndBody ();
			Log.Instance.Write (() => "Soaped request data: " + xmlMessage.AsText ());

			if (this.IsSignatureEnabled ())
			{
				xmlMessage = xmlMessage.Sign (this.Context.ClientCertificate);
				Log.Instance.Write (() => "Signed request data: " + xmlMessage.AsText ());
			}

			// With signature and encryption on, offline saving writes signed then encrypted XML,
			// while online saving writes only the signed clear XML and encrypts after saving.
			if (saveEncrypted)
			{
				if (this.IsEncryptionEnabled ())
				{
					xmlMessage.Encrypt (this.Context.ServerCertificate);
					Log.Instance.Write (() => "Encrypted request data: " + xmlMessage.AsText ());
				}
				if (this.IsRequestLoggingEnabled ())
				{
					xmlMessage.SaveRaw (this.requestFile.FullName);
				}
			}
			else
			{
				if (this.IsRequestLoggingEnabled ())
				{
					xmlMessage.SaveRaw (this.requestFile.FullName);
				}
				if (this.IsEncryptionEnabled ())
				{
					xmlMessage.Encrypt (this.Context.ServerCertificate);
					Log.Instance.Write (() => "Encrypted request data: " + xmlMessage.AsText ());
				}
			}

			return xmlMessage;
		}

		private string GetResponseData(string responseMessage)
		{
			// Strict mode turns any decryption or signature failure into a SecurityException.
			var xmlMessage = this.GetResponseDocumentInClear (responseMessage, strict: true);
			return xmlMessage.AsText ();
		}

		private SoapFaultException ToSoapFaultException(WebServiceException exception)
		{
			// Response is null when no HTTP response arrived, for example when the connection
			// failed, and then no fault can exist.
			if (exception.Response != null)
			{
				try
				{
					// Non-strict mode lets an error body that is unencrypted or unsigned still be
					// read as a fault; any failure while parsing is swallowed and yields null.
					var xmlMessage = this.GetResponseDocumentInClear (exception.Response, strict: false);
					var fault = SoapFault.TryCreate (xmlMessage.ToXDocument (System.Xml.Linq.LoadOptions.PreserveWhitespace).Root);
					if (fault != null)
					{
						return new SoapFaultException (fault, exception);
					}
				}
				catch
				{
				}
			}

			return null;
		}

		private XmlDocument GetResponseDocumentInClear(string responseMessage, bool strict)
		{
			Log.Instance.Write (() => "Raw response data:\n" + responseMessage);
			var xmlMessage = responseMessage.ToXmlDocument ();

			// One flag governs both directions: requests are encrypted for the server certificate
			// and responses decrypted with the client certificate.
			if (this.IsEncryptionEnabled ())
			{
				try
				{
					xmlMessage.Decrypt (this.Context.ClientCertificate);
				}
				catch (EncryptionException exception)
				{
					// In non-strict mode decryption errors are ignored and the document is kept as
					// received, so a fault sent in clear can still be parsed.
					if (strict)
					{
						throw new SecurityException ("Security problem", exception);
					}
				}
				Log.Instance.Write (() => "Decrypted response data:\n" + xmlMessage.AsText ());
			}
			if (this.IsResponseLoggingEnabled())
			{
				// The response file is written after decryption but before the signature check and
				// envelope removal, so it holds the clear signed SOAP message.
				xmlMessage.SaveRaw (this.responseFile.FullName);
			}
			if (this.IsSignatureEnabled ())
			{
				try
				{
					xmlMessage.CheckSignature (this.Context.ServerCertificate);
				}
				catch (SignatureException exception)
				{
					// In non-strict mode only a missing signature is tolerated; a tampered
					// one still throws.
					if (strict || exception.Reason != SignatureException.Reasons.Missing)
					{
						throw new SecurityException ("Security problem", exception);
					}
				}
				Log.Instance.Write (() => "Unsigned response data:\n" + xmlMessage.AsText ());
			}

			// Removing the SOAP envelope last leaves only the payload.
			xmlMessage.RemoveSoapHeaderAndBody ();
			Log.Instance.Write (() => "Unsoaped response data:\n" + xmlMessage.AsText ());

			return  xmlMessage;
		}


		
		/// <summary>
		/// All fields are set once in the constructor; the engine supplies the context and the
		/// fault mapping.
		/// </summary>
		private readonly IBrirelioEngine engine;
		private readonly bool useSignature;
		private readonly bool useEncryption;
		private readonly bool isOffline;
		private readonly FileInfo requestFile;
		private readonly FileInfo responseFile;
	}
}
