/*
 * Builds a minimal IBrirelioEngine for tests. The context is the test-mode context of the version
 * given to the constructor, the test flag is on and the language is French. Factory,
 * TransmissionDate and all the string identity members return null. Both Validate overloads and
 * the three Build methods throw NotSupportedException. A SOAP fault becomes an
 * InvalidOperationException.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Quanotra.Brirelio.Net;
using Quanotra.Xml.Soap;

namespace Quanotra.Brirelio.Net.Tests
{
	/// <summary>
	/// The engine side that BrirelioWebService reads: the test context of a version, and the
	/// fault mapping.
	/// </summary>
	internal sealed class Engine : IBrirelioEngine
	{
		public Engine(BrirelioVersion version)
		{
			this.Version = version;
		}

		/// <summary>
		/// Evaluated again on each access rather than stored, so it always follows Version and the
		/// Test mode.
		/// </summary>
		public IBrirelioWebServiceContext Context => BrirelioWebServiceContext.Get (this.Version, BrirelioMode.Test);
		public BrirelioVersion Version { get; }
		public IBrirelioEngineFactory Factory => null;
		public DateTime? TransmissionDate => null;
		public string RequestId => null;
		/// <summary>
		/// Fixed values, not settable, so every caller sees test mode and the French language.
		/// </summary>
		public bool? TestCase => true;
		public string LanguageCode => "fr";
		public string MonitoringId => null;
		public string CompanyName => null;
		public string Producer => null;
		public string Name => null;
		public string AgentVersion => null;
		public string Certificate => null;
		public string ElmSalaryStandardVersion => null;

		public void Validate(XDocument document) => throw new NotSupportedException ();
		public void Validate(XElement element) => throw new NotSupportedException ();
		public IBrirelioWebService BuildUnsecuredWebService() => throw new NotSupportedException ();
		public IBrirelioWebService BuildOfflineWebService(FileInfo requestFile) => throw new NotSupportedException ();
		public IBrirelioWebService BuildSecuredWebService(FileInfo requestFile = null, FileInfo responseFile = null) => throw new NotSupportedException ();

		public Exception ToBrirelioException(SoapFaultException soapFaultException)
		{
			// Keeps the fault's message and passes the fault as the inner exception, so its
			// details stay reachable.
			return new InvalidOperationException (soapFaultException.Message, soapFaultException);
		}
	}
}
