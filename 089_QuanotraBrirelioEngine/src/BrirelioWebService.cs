/*
 * Sends XML request data to the context's URI, or writes it to a file when offline. Each outgoing
 * message passes through the same steps in order: it is parsed, given an XML declaration,
 * validated against the context's schemas and wrapped in a SOAP envelope. It is then optionally
 * signed with the client certificate and, online only, encrypted with the server certificate.
 * Responses go the other way: they are decrypted with the client certificate and their signature
 * is checked with the server certificate. Finally the envelope is removed and the result is
 * validated again. Failures from the transport are turned into SOAP fault or salary declaration
 * exceptions when the response body allows it.
 */
using Quanotra.Brirelio.Engine.Model;
using Quanotra.Brirelio.ToolBox;
using System;
using System.IO;
using System.Security;
using System.Xml;

namespace Quanotra.Brirelio.Engine {
    public sealed class BrirelioWebService {

        /// <summary>
        /// The flags are fixed for the instance's lifetime; BrirelioEngine's builders pick the
        /// combinations actually used.
        /// </summary>
        public BrirelioWebService(BrirelioEngine engine, bool useSignature, bool useEncryption, bool isOffline, FileInfo requestFile, FileInfo responseFile) {
            this.engine = engine;
            this.useSignature = useSignature;
            this.useEncryption = useEncryption;
            this.isOffline = isOffline;
            this.requestFile = requestFile;
            this.responseFile = responseFile;
        }

        public BrirelioWebServiceContext Context {
            get {
                return this.engine.Context;
            }
        }

        /// <summary>
        /// Returns the factory itself, so each RequestId read yields a new id.
        /// </summary>
        public IRequestConfiguration RequestConfiguration {
            get {
                return this.engine.Factory;
            }
        }

        public string Call(string requestData) {
            
            string result = null;

            // The offline path writes the request and discards what CallOffline returns, so Call
            // returns null whenever isOffline is set.
            if (this.isOffline) {
                this.CallOffline(requestData);
            } else {
                result = this.CallOnline(requestData);
            }

            return result;
        }

        public string Ping() {
            // A ping takes the same path as any request, so an offline service saves the ping to
            // the request file and returns null.
            return this.Call(this.Context.CreatePingRequest());
        }

        private bool IsSignatureEnabled() {
            return this.useSignature;
        }

        private bool IsEncryptionEnabled() {
            return this.useEncryption;
        }

        private bool IsRequestLoggingEnabled() {
            return (this.requestFile != null);
        }

        private bool IsResponseLoggingEnabled() {
            return (this.responseFile != null);
        }

        private string CallOnline(string requestData) {
            Log.Instance.Write(() => "Start of online call");
            try {
                // Signing and encryption happen before serialization, so the text sent is the
                // final envelope.
                var request = this.CreateXmlRequest(requestData).AsText();
                var service = new WebService(this.Context.Uri);
                var response = service.Call(request);
                return this.GetResponseData(response);
            }
            catch (WebServiceException e) {
                // The response body is reparsed leniently. With no response or no recognizable
                // fault, the bare throw rethrows the original exception with its stack intact.
                var fault = this.ToSoapFaultException(e);
                if (fault == null) {
                    throw;
                }
                // If TryWrap returns null, the fault cannot be wrapped and the plain
                // SoapFaultException is thrown.
                var exception = SalaryDeclarationException.TryWrap(fault);
                if (exception == null) {
                    throw fault;
                }
                throw exception;
            }
            finally {
                Log.Instance.Write(() => "End of online call");
            }
        }

        private FileInfo CallOffline(string requestData) {
            Log.Instance.Write(() => "Start of offline call");
            try {
                // Only the side effects matter here: validation, signing and saving to
                // requestFile. The offline builder always supplies that file.
                this.CreateXmlRequestNoEncryption(requestData);
                return this.requestFile;
            }
            finally {
                Log.Instance.Write(() => "End of offline call");
            }
        }

        // Converts requestData into an XmlDocument and:
        //   - validates it
        //   - adds header and body
        //   - signs it (optionally)
        //   - encrypts it (optionally)
        // then returns it ready for transmission
        private XmlDocument CreateXmlRequest(string requestData) {
            var xmlMessage = this.CreateXmlRequestNoEncryption(requestData);

            if (this.IsEncryptionEnabled()) {
                // Encryption comes after signing and saving, so any request file holds the signed
                // but unencrypted envelope.
                SoapHelper.Encrypt(xmlMessage, this.Context.ServerCertificate);
                Log.Instance.Write(() => "Encrypted request data: " + xmlMessage.AsText());
            }

            return xmlMessage;
        }

        // Converts requestData into an XmlDocument and:
        //   - validates it
        //   - adds header and body
        //   - signs it (optionally)
        // then returns it ready for transmission
        private XmlDocument CreateXmlRequestNoEncryption(string requestData) {
            Log.Instance.Write(() => "Raw request data:\n" + requestData);

            var xmlMessage = requestData.ToXmlDocument();

            // The declaration is added before validation and SOAP wrapping, so the validator sees
            // the bare payload.
            xmlMessage.PrependXmlDeclaration();
            this.Context.Validator.Validate(xmlMessage);
            Log.Instance.Write(() => "Request data is valid according to xsds");

            SoapHelper.AddSoapHeaderAndBody(xmlMessage);
            Log.Instance.Write(() => "Soaped request data: " + xmlMessage.AsText());

            if (this.IsSignatureEnabled()) {
                // Sign takes the document by ref and may replace the instance, which is why the
                // local variable is passed this way.
                SoapHelper.Sign(ref xmlMessage, this.Context.ClientCertificate, null);
                Log.Instance.Write(() => "Signed request data: " + xmlMessage.AsText());
            }

            if (this.IsRequestLoggingEnabled()) {
                xmlMessage.SaveRaw(this.requestFile.FullName);
            }

            return xmlMessage;
        }

        // Takes a responseMessage and converts it to an XmlDocument and:
        //   - decrypts it (optionally)
        //   - checks signature on it (optionally)
        //   - removes header and body
        //   - validates it
        // then returns it
        private string GetResponseData(string responseMessage) {
            // Strict mode turns any decryption failure or signature problem into a
            // SecurityException.
            var xmlMessage = this.GetResponseDocumentInClear(responseMessage, true);
            
            // Validation runs after the SOAP envelope has been removed, on the payload alone.
            this.Context.Validator.Validate(xmlMessage);
            Log.Instance.Write(() => "Response data is xml valid according to xsds:\n" + xmlMessage.AsText());

            return xmlMessage.AsText();
        }

        // Converts a WebServiceException into a SoapFaultException. Currently this is done
        // by reparsing the soap message as an xml document so it should only be called in
        // situations where we already know there might be a problem.
        private SoapFaultException ToSoapFaultException(WebServiceException e) {
            // With no response body there is nothing to parse, and null tells the caller to
            // rethrow.
            if (e.Response != null) {
                try {
                    // Non-strict mode lets an unsigned or undecryptable fault still be read. Any
                    // parsing error is swallowed by the empty catch and yields null.
                    var xmlMessage = this.GetResponseDocumentInClear(e.Response, false);
                    var soapFault  = SoapFault.TryCreate(xmlMessage.ToXDocument().Root);
                    if (soapFault != null) {
                        return new SoapFaultException(soapFault, e);
                    }
                }
                catch {
                }
            }

            return null;
        }

        // Takes a responseMessage and converts it to an XmlDocument and:
        //   - decrypts it (optionally)
        //   - checks signature on it (optionally)
        //   - removes header and body
        // then returns it
        private XmlDocument GetResponseDocumentInClear(string responseMessage, bool strict) {
            Log.Instance.Write(() => "Raw response data:\n" + responseMessage);
            var xmlMessage = responseMessage.ToXmlDocument();

            if (this.IsEncryptionEnabled()) {
                try {
                    // In non-strict mode a failed decryption is ignored and parsing continues on
                    // the document as received.
                    SoapHelper.Decrypt(xmlMessage, this.Context.ClientCertificate);
                }
                catch (EncryptionException e) {
                    if (strict) {
                        throw new SecurityException ("Security problem", e);
                    }
                }
                Log.Instance.Write(() => "Decrypted response data:\n" + xmlMessage.AsText());
            }

            if (this.IsResponseLoggingEnabled()) {
                // The response file is saved after decryption but before the signature check and
                // SOAP removal.
                xmlMessage.SaveRaw(this.responseFile.FullName);
            }

            if (this.IsSignatureEnabled()) {
                try {
                    SoapHelper.CheckSignature(xmlMessage, this.Context.ServerCertificate);
                }
                catch (SignatureException e) {
                    // Non-strict mode tolerates only a missing signature. A signature that is
                    // present but fails still throws, so an unsigned fault is read while a bad
                    // signature is rejected.
                    if (strict || (e.Reason != SignatureException.Reasons.NoSignature)) {
                        throw new SecurityException("Security problem", e);
                    }
                }
                Log.Instance.Write(() => "Unsigned response data:\n" + xmlMessage.AsText());
            }

            // The envelope is removed last, after the signature check has seen the full message.
            SoapHelper.RemoveSoapHeaderAndBody(xmlMessage);
            Log.Instance.Write(() => "Unsoaped response data:\n" + xmlMessage.AsText());
            return xmlMessage;
        }

        #region Private Fields

        private readonly BrirelioEngine engine;
        private readonly bool useSignature;
        private readonly bool useEncryption;
        private readonly bool isOffline;
        private readonly FileInfo requestFile;
        private readonly FileInfo responseFile;

        #endregion

    }

}
