/*
 * Tests TransferEngine against the service run by the distributor collection. The cases are ping,
 * interoperability check, signed and encrypted upload, a fault once the first child of the
 * declaration is removed, an offline run that only writes the EIV file, a TransmissionReport save
 * and load, and a ping to a closed port. Declaration loads declaration.xml from the test output
 * folder.
 */
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace Quanotra.Brirelio.Tests
{
	[Collection ("distributor")]
	public class TransferEngineTests
	{
		public TransferEngineTests()
		{
			// Runs before every test, since xUnit builds a new instance for each.
			Assert.True (Certificates.InstallCertificates ());
		}

		[Fact]
		public void Upload_SignedAndEncrypted_ReturnsStatesOfEachAddressee()
		{
			var engine = new TransferEngine ();

			Assert.True (engine.Ping (), engine.LastError);
			Assert.True (engine.CheckInteroperability (), engine.LastError);
			// The error message from the result is shown if the upload returns false.
			Assert.True (engine.Upload (TransferEngineTests.Declaration (true), "4711", out var result), result.ErrorMessage);

			Assert.Equal (engine.RequestId, result.RequestId);
			// Two addressees are expected in this order, and the second has an empty id.
			Assert.Equal (new[] { "AHV-AVS/AHV1", "CantonalTaxAdministration/" }, result.States.Select (s => s.PartyName + "/" + s.Id));
			Assert.StartsWith ("http://127.0.0.1/completion/", result.States[1].Completion.FullUrl);
			// The backreference \1 requires the user value to equal the path segment after
			// /completion/, with a word-character password at the end.
			Assert.Matches ("/completion/([^?]+)\\?user=\\1&password=\\w+$", result.States[1].Completion.FullUrl);
		}

		[Fact]
		public void Upload_WithoutJob_ReportsTheServiceFault()
		{
			var engine = new TransferEngine ();

			Assert.False (engine.Upload (TransferEngineTests.Declaration (false), "4711", out var result));
			Assert.Contains ("Job", result.ErrorMessage);
			Assert.Equal ("ERROR", new TransmissionReport (result)[TransmissionReport.Strings.Status]);
		}

		[Fact]
		public void Upload_OfflineOnly_WritesTheEivFileWithoutSending()
		{
			var path = Path.GetTempFileName ();
			// Encryption is off and nothing is sent; the EIV file goes to the temp file.
			var engine = new TransferEngine { OfflineOnly = true, EncryptData = false, EivPath = path };

			Assert.True (engine.Upload (TransferEngineTests.Declaration (true), "4711", out var result));

			var eiv = new XmlDocument ();
			eiv.Load (path);
			// local-name() matches these elements whatever namespace they carry.
			Assert.Equal (engine.RequestId, eiv.SelectSingleNode ("//*[local-name()='RequestID']").InnerText);
			Assert.Equal ("Muster AG", eiv.SelectSingleNode ("//*[local-name()='HR-RC-Name']").InnerText);
		}

		[Fact]
		public void TransmissionReport_SavedAndLoaded_KeepsMultiLineValuesAndPartyMessages()
		{
			var engine = new TransferEngine ();
			Assert.True (engine.Upload (TransferEngineTests.Declaration (true), "4711", out var result));

			var report = new TransmissionReport (result);
			report.AddParty (result.States[0]);
			// The message has a newline, so the save and load round trip must keep multi-line
			// values.
			report.AddPartyNotification (result.States[0], new TransferEngine.Notification ("ERR", "first\nsecond"));
			report.SetErrorCount (1);
			var path = Path.GetTempFileName ();
			report.Save (path);

			var loaded = new TransmissionReport (path);
			Assert.Equal (path, TransmissionReport.LastPath);
			// The single error set by SetErrorCount shows as the warning suffix of the French
			// status message.
			Assert.Equal ("Le transfert s'est déroulé avec succès. Attention: 1 erreur(s)", loaded.BrirelioStatusMessage);
			Assert.Equal ("first\nsecond", loaded.GetMessages ().Last ());
		}

		[Fact]
		public void Ping_WithoutService_FailsWithTheError()
		{
			var url = Properties.Settings.Default.TestSalaryDeclarationServiceUrl;
			// Port 1 on loopback refuses the connection. The finally puts back the shared setting
			// so later tests in the collection still reach the service.
			Properties.Settings.Default.TestSalaryDeclarationServiceUrl = "http://127.0.0.1:1/SalaryDeclarationService";
			try
			{
				var engine = new TransferEngine ();
				Assert.False (engine.Ping ());
				Assert.False (string.IsNullOrEmpty (engine.LastError));
			}
			finally
			{
				Properties.Settings.Default.TestSalaryDeclarationServiceUrl = url;
			}
		}

		private static XmlDocument Declaration(bool withJob)
		{
			var document = new XmlDocument ();
			document.Load (Path.Combine (System.AppDomain.CurrentDomain.BaseDirectory, "declaration.xml"));

			if (!withJob)
			{
				// With withJob false, the first child of the root element is removed.
				var job = document.DocumentElement.FirstChild;
				document.DocumentElement.RemoveChild (job);
			}

			return document;
		}
	}
}
