/*
 * Calls the Brirelio web service through a distributor on port 8456 that each test creates and
 * disposes, with its address placed in an environment variable. Requests are bare XML elements in
 * the V3 or V4 namespace. The tests cover a signed and encrypted round trip, a server fault, a
 * refused unsigned call and an offline call written to a file.
 */
using System;
using System.IO;
using System.Security;
using System.Xml.Linq;
using Quanotra.Brirelio.Net;
using Quanotra.Xml.Soap;
using Xunit;

namespace Quanotra.Brirelio.Net.Tests
{
	public class BrirelioWebServiceTests : IDisposable
	{
		public BrirelioWebServiceTests()
		{
			// A new distributor for each test, so the environment variable points at it before the
			// service is built.
			this.distributor = new SalaryDistributor.Distributor (8456);
			Environment.SetEnvironmentVariable ("QUANOTRA_BRIRELIO_DISTRIBUTOR", this.distributor.BaseUri.ToString ());
		}

		public void Dispose()
		{
			this.distributor.Dispose ();
		}

		[Fact]
		public void CheckInteroperabilityRoundTripsSignedAndEncrypted()
		{
			var service = new BrirelioWebService (new Engine (BrirelioVersion.V4), true, true, false, null, null);

			// The expected answer lowercases the umlaut string and adds the operands:
			// 999000000000.00 + 1.00 = 999000000001.00.
			var response = XElement.Parse (service.Call (BrirelioWebServiceTests.Request (V4, "CheckInteroperability",
				new XElement (V4 + "UmlautString", "ÄËÖÜÁÉÓÚÀÈÒÙÂÊÔÛ"),
				new XElement (V4 + "FirstOperand", "999000000000.00"),
				new XElement (V4 + "SecondOperand", "1.00"))));

			Assert.Equal ("äëöüáéóúàèòùâêôû", (string) response.Element (V4 + "UmlautString"));
			Assert.Equal (999000000001.00m, (decimal) response.Element (V4 + "AdditionResult"));
			Assert.Equal ("/itserve/lohnstandard/testing/refapps2/receiver-webservice/20130514-0.0/SalaryDeclarationService", service.Context.Uri.AbsolutePath);
		}

		[Fact]
		public void ServerFaultBecomesEngineException()
		{
			var service = new BrirelioWebService (new Engine (BrirelioVersion.V3), true, true, false, null, null);

			// An operation the server does not know comes back as an InvalidOperationException
			// that carries the server's message.
			var exception = Assert.Throws<InvalidOperationException> (() => service.Call (BrirelioWebServiceTests.Request (V3, "Unknown")));

			Assert.Contains ("Operation not supported", exception.Message);
		}

		[Fact]
		public void UnsignedRequestIsRefused()
		{
			// With the first flag false the call is refused; any exception type is accepted.
			var service = new BrirelioWebService (new Engine (BrirelioVersion.V4), false, true, false, null, null);

			Assert.ThrowsAny<Exception> (() => service.Call (BrirelioWebServiceTests.Request (V4, "Ping")));
		}

		[Fact]
		public void OfflineCallWritesEncryptedRequestTheServerCanRead()
		{
			var file = new FileInfo (Path.GetTempFileName ());
			// With the third flag set and a file given, Call returns null and writes the request
			// to the file. The text does not contain Ping, yet the distributor's Handle still
			// accepts it.
			var service = new BrirelioWebService (new Engine (BrirelioVersion.V4), true, true, true, file, null);

			Assert.Null (service.Call (BrirelioWebServiceTests.Request (V4, "Ping")));

			var text = File.ReadAllText (file.FullName);
			Assert.DoesNotContain ("Ping", text);
			Assert.NotNull (this.distributor.Handle (text));
			file.Delete ();
		}

		private static string Request(XNamespace ns, string operation, params object[] content)
		{
			return new XElement (ns + operation, content).ToString ();
		}

		private static readonly XNamespace V3 = "http://www.brirelio.ch/schema/sd/20090803/SalaryDeclarationServiceTypes";
		private static readonly XNamespace V4 = "http://www.brirelio.ch/schema/sd/20130514/SalaryDeclarationServiceTypes";

		private readonly SalaryDistributor.Distributor distributor;
	}
}
