/*
 * Binds a protocol version to a factory and builds web service clients from them. The constructor
 * fetches the web service context once, using the version and the factory's mode. The three Build
 * methods differ only in the flags and files they pass to BrirelioWebService, and each passes the
 * engine itself. The engine implements IRequestConfiguration and IUserAgent only by forwarding
 * every member to the factory, so those values are read from the factory on every access.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using Quanotra.Brirelio.Net;
using Sb = Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio
{
	public sealed class BrirelioEngine : IBrirelioEngine, IRequestConfiguration, IUserAgent
	{
		public BrirelioEngine(BrirelioVersion version, IBrirelioEngineFactory factory)
		{
			this.factory = factory;
			// The context is fixed for the engine's lifetime, so Version always reports the
			// context's version.
			this.context = BrirelioWebServiceContext.Get(version, factory.Mode);
		}

		public Net.IBrirelioWebServiceContext Context
		{
			get { return this.context; }
		}

		public BrirelioVersion Version
		{
			get { return this.context.Version; }
		}

		public IBrirelioEngineFactory Factory
		{
			get { return this.factory; }
		}

		[Obsolete("Use XDocument.Validate extension method")]
		public void Validate(XDocument document)
		{
			document.Validate(this.Context.Version);
		}

		[Obsolete("Use XDocument.Validate extension method")]
		public void Validate(XElement element)
		{
			// The element is wrapped in a new document because validation works on whole
			// documents.
			new XDocument(element).Validate(this.Context.Version);
		}

		public IBrirelioWebService BuildUnsecuredWebService()
		{
			// No flags are set and no files are given.
			return new BrirelioWebService(this, false, false, false, null, null);
		}

		public IBrirelioWebService BuildOfflineWebService(FileInfo requestFile)
		{
			// All three flags are set, and only a request file is passed.
			return new BrirelioWebService(this, true, true, true, requestFile, null);
		}

		public IBrirelioWebService BuildSecuredWebService(FileInfo requestFile = null, FileInfo responseFile = null)
		{
			// Same as the offline build except the third flag is false. Both files are optional.
			return new BrirelioWebService(this, true, true, false, requestFile, responseFile);
		}

		public Exception ToBrirelioException(Xml.Soap.SoapFaultException soapFaultException)
		{
			var brirelioException = Sb.SalaryDeclarationException.TryWrap(soapFaultException);
			// Returns the wrapped exception when TryWrap succeeds; otherwise it returns the
			// original fault unchanged.
			return (brirelioException != null) ? (Exception)brirelioException : soapFaultException;
		}

		/// <summary>
		/// These explicit implementations are reachable only through the interface type. Each one
		/// reads the factory again on every call.
		/// </summary>
		DateTime? IRequestConfiguration.TransmissionDate
		{
			get { return this.Configuration.TransmissionDate; }
		}

		string IRequestConfiguration.RequestId
		{
			get { return this.Configuration.RequestId; }
		}

		bool? IRequestConfiguration.TestCase
		{
			get { return this.Configuration.TestCase; }
		}

		string IRequestConfiguration.LanguageCode
		{
			get { return this.Configuration.LanguageCode; }
		}

		string IRequestConfiguration.MonitoringId
		{
			get { return this.Configuration.MonitoringId; }
		}

		string IRequestConfiguration.CompanyName
		{
			get { return this.Configuration.CompanyName; }
		}

		string IUserAgent.Producer
		{
			get { return this.UserAgent.Producer; }
		}

		string IUserAgent.Name
		{
			get { return this.UserAgent.Name; }
		}

		string IUserAgent.AgentVersion
		{
			get { return this.UserAgent.AgentVersion; }
		}

		string IUserAgent.Certificate
		{
			get { return this.UserAgent.Certificate; }
		}

		string IUserAgent.ElmSalaryStandardVersion
		{
			get { return this.UserAgent.ElmSalaryStandardVersion; }
		}

		/// <summary>
		/// The factory is returned as the user agent directly, so IBrirelioEngineFactory must also
		/// be an IUserAgent.
		/// </summary>
		private IUserAgent UserAgent
		{
			get
			{
				return this.Factory;
			}
		}

		/// <summary>
		/// The factory also serves as the request configuration.
		/// </summary>
		private IRequestConfiguration Configuration
		{
			get
			{
				return this.Factory;
			}
		}

		private readonly IBrirelioEngineFactory factory;
		private readonly IBrirelioWebServiceContext context;
	}
}
