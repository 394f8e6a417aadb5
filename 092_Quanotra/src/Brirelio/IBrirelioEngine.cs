/*
 * Contract for an engine bound to one protocol version: it exposes the web service context,
 * validates XML, builds web services with different security setups, and maps SOAP faults to
 * exceptions that BrirelioWebService throws on failed online calls.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using Quanotra.Brirelio.Net;
using Quanotra.Xml;
using Quanotra.Xml.Soap;

namespace Quanotra.Brirelio
{
    public interface IBrirelioEngine : IRequestConfiguration, IUserAgent
    {
		IBrirelioWebServiceContext Context
		{
			get;
		}
		BrirelioVersion Version
		{
			get;
		}
		IBrirelioEngineFactory Factory
		{
			get;
		}

		void Validate(XDocument document);
		void Validate(XElement element);

        IBrirelioWebService BuildUnsecuredWebService();
        IBrirelioWebService BuildOfflineWebService(FileInfo requestFile);
        /// <summary>
        /// BrirelioWebService saves nothing for a file that is null.
        /// </summary>
        IBrirelioWebService BuildSecuredWebService(FileInfo requestFile = null, FileInfo responseFile = null);

		Exception ToBrirelioException(SoapFaultException soapFaultException);
    }
}
