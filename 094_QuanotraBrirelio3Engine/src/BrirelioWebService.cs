/*
 * Turns request XML into a SOAP message, sends it to the service at the stored URI, and turns the
 * reply back into validated XML. Call chooses between two paths. The online path runs
 * GetRequestMessage, then WebService.Call, then GetResponseData. The offline path only builds the
 * request and saves it. The constructor fixes all settings as readonly fields. The signature and
 * encryption flags and the two certificates control the security steps. The optional request and
 * response files receive copies of the messages.
 */
using Quanotra.Common.Support;
using Quanotra.Brirelio3.ToolBox;
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace Quanotra.Brirelio3.Engine
{
  internal sealed class BrirelioWebService
  {
    /// <summary>
    /// A null requestFile or responseFile turns off saving that message, because the
    /// IsRequestLoggingEnabled and IsResponseLoggingEnabled checks below only test for null.
    /// </summary>
    public BrirelioWebService(Uri uri, XmlValidator xmlValidator, bool useSignature, bool useEncryption, bool isOffline, FileInfo requestFile, FileInfo responseFile, X509Certificate2 clientCertificate, X509Certificate2 serviceCertificate)
    {
      this.uri = uri;
      this.xmlValidator = xmlValidator;
      this.useSignature = useSignature;
      this.useEncryption = useEncryption;
      this.isOffline = isOffline;
      this.requestFile = requestFile;
      this.responseFile = responseFile;
      this.clientCertificate = clientCertificate;
      this.serviceCertificate = serviceCertificate;
    }


    /// <summary>
    /// In offline mode responseData stays null, so callers get null back and no service is
    /// contacted.
    /// </summary>
    public string Call(string requestData)
    {
      string responseData = null;
      if (this.isOffline)
      {
        this.CallOffline(requestData);
      }
      else
      {
        responseData = this.CallOnline(requestData);
      }
      return responseData;
    }

    /// <summary>
    /// The request is fully prepared before the WebService is created. A validation or signing
    /// failure therefore throws before any network call is made.
    /// </summary>
    private string CallOnline(string requestData)
    {
      Log.Instance.Write(() => "Start of online call");
      string message = this.GetRequestMessage(requestData);
      WebService webService = new WebService(this.uri);
      string responseMessage;
      try
      {
        responseMessage = webService.Call(message);
      }
      catch(WebServiceException x)
      {
        string webATPMessage = x.Response;
        if (webATPMessage != null && webATPMessage.IsSoap())
        {
          // web-ATP returns the error in an envelope. We need that in order to detect errors.
          responseMessage = webATPMessage;
        }
        else
        {
          // An error without a SOAP envelope cannot go through GetResponseData, so it is rethrown
          // with the original exception kept as the inner exception.
          throw new Exception(x.Message, x);
        }
      }
      // A SOAP error envelope caught above also passes through here, and ThrowIfSoapFault inside
      // GetResponseData is what turns it into an exception.
      string responseData = this.GetResponseData(responseMessage);
      Log.Instance.Write(() => "End of online call");
      return responseData;
    }

    /// <summary>
    /// Runs the same steps as GetRequestMessage as far as saving, but never encrypts or sends. The
    /// saved requestFile is the only result, and nothing is written if requestFile is null.
    /// </summary>
    private void CallOffline(string requestData)
    {
      Log.Instance.Write(() => "Start of offline call");

      Log.Instance.Write(() => "Raw request data:\n" + requestData);
      XmlDocument request = requestData.ToXmlDocument();
      request.PrependXmlDeclaration();
      this.xmlValidator.Validate(request);
      
      Log.Instance.Write(() => "Request data is valid according to xsds");
      request.AddSoapHeaderAndBody();
      
      Log.Instance.Write(() => "Soaped request data: " + request.AsText());
      if (this.IsSignatureEnabled())
      {
        SoapHelper.Sign(ref request, this.clientCertificate);
        Log.Instance.Write(() => "Signed request data: " + request.AsText());
      }

      if (this.IsRequestLoggingEnabled())
      {
        request.Save(this.requestFile);
      }

      Log.Instance.Write(() => "End of offline call");
    }

    /// <summary>
    /// The order matters. XSD validation runs on the bare data before the SOAP wrapper is added.
    /// Signing covers the wrapped document. The request file is written before encryption, so it
    /// holds the signed but readable message.
    /// </summary>
    private string GetRequestMessage(string requestData)
    {
      Log.Instance.Write(() => "Raw request data:\n" + requestData);
      XmlDocument request = requestData.ToXmlDocument();
      request.PrependXmlDeclaration();
      this.xmlValidator.Validate(request);

      Log.Instance.Write(()=> "Request data is valid according to xsds");
      request.AddSoapHeaderAndBody();

      Log.Instance.Write(() => "Soaped request data: " + request.AsText());
      if (this.IsSignatureEnabled())
      {
        SoapHelper.Sign(ref request, this.clientCertificate);
        Log.Instance.Write(() => "Signed request data: " + request.AsText());
      }

      if (this.IsRequestLoggingEnabled())
      {
        request.Save(this.requestFile);
      }

      if (this.IsEncryptionEnabled())
      {
        // The request is encrypted with the service certificate, and the service's reply is later
        // decrypted with the client certificate.
        request.Encrypt(this.serviceCertificate);
        Log.Instance.Write(() => "Encrypted request data: " + request.AsText());
      }

      return request.AsText();
    }

    /// <summary>
    /// Reverses the request steps in the opposite order: decrypt, then check the signature, then
    /// remove the SOAP wrapper. The response file is written after decryption but before the
    /// signature check, so a message that fails the check is still saved.
    /// </summary>
    private string GetResponseData(string responseMessage)
    {
      Log.Instance.Write(() => "Raw response data:\n" + responseMessage);
      XmlDocument response = responseMessage.ToXmlDocument();

      if (this.IsEncryptionEnabled())
      {
        response.Decrypt(this.clientCertificate);
        Log.Instance.Write(() => "Decrypted response data:\n" + response.AsText());
      }

      if (this.IsResponseLoggingEnabled())
      {
        response.Save(this.responseFile);
      }

      if (this.IsSignatureEnabled())
      {
        response.CheckSignature(this.serviceCertificate);
        Log.Instance.Write(() => "Unsigned response data:\n" + response.AsText());
      }

      response.RemoveSoapHeaderAndBody();
      Log.Instance.Write(() => "Unsoaped response data:\n" + response.AsText());

      // This runs after unwrapping and before XSD validation, so a fault reply throws as a fault
      // instead of failing schema validation.
      response.ThrowIfSoapFault();

      this.xmlValidator.Validate(response);
      Log.Instance.Write(()=> "Response data is xml valid according to xsds:\n" + response.AsText());

      return response.AsText();
    }

    private bool IsSignatureEnabled()
    {
      return this.useSignature;
    }

    private bool IsEncryptionEnabled()
    {
      return this.useEncryption;
    }

    /// <summary>
    /// Saving the request is controlled only by whether a file was given. There is no separate
    /// flag.
    /// </summary>
    private bool IsRequestLoggingEnabled()
    {
      return !(this.requestFile == null);
    }

    private bool IsResponseLoggingEnabled()
    {
      return !(this.responseFile == null);
    }

    private readonly Uri uri;
    private readonly XmlValidator xmlValidator;
    private readonly bool useSignature;
    private readonly bool useEncryption;
    private readonly bool isOffline;
    private readonly FileInfo requestFile;
    private readonly FileInfo responseFile;
    private readonly X509Certificate2 clientCertificate;
    private readonly X509Certificate2 serviceCertificate;
  }
}
