/*
 * Drives Brirelio cases through their states against the test distributor, and also checks one
 * synchronous request and a manager started on a missing folder. Each test gets a case manager in
 * Test mode and French on its own temporary folder; Dispose disposes the manager before deleting
 * that folder. LoadRequest turns the sample payroll XML into one upload request for a receiver.
 * UploadUntil pushes a one-way case up and waits for the state the test needs before the test goes
 * on.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Quanotra.Brirelio.Engine.Case;
using Quanotra.Brirelio.Model;
using Xunit;

namespace Quanotra.Brirelio.Engine.Tests
{
	public class CaseTests : IDisposable
	{
		public CaseTests()
		{
			// A Guid in the folder name keeps the folders of separate tests apart.
			this.folder = Directory.CreateDirectory (Path.Combine (Path.GetTempPath (), "cases-" + Guid.NewGuid ()));
			this.manager = new BrirelioCaseManager (new BrirelioEngineFactory (BrirelioMode.Test, Language.French), new DirectoryInfo (this.folder.FullName));
		}

		public void Dispose()
		{
			this.manager.Dispose ();
			this.folder.Delete (true);
		}

		[Fact]
		public void EivDeclarationWritesAnEncryptedFileTheDistributorCanRead()
		{
			var request = CaseTests.LoadRequest (DomainId.AhvAvs);

			var eivCase = (EivDeclarationCase) this.manager.AddCase (CaseType.EivDeclarationCase, DateTime.Now, request, null);
			eivCase.GenerateEivFile ();

			Assert.Equal (CaseState.EivFileGenerated, eivCase.CurrentState);
			var text = File.ReadAllText (eivCase.EivFile.FullName);
			// The written file must not hold the sample company name in plain text, while passing
			// it to the distributor's Handle must give a reply mentioning EncryptedData.
			Assert.DoesNotContain ("Muster SA", text);
			Assert.Contains ("EncryptedData", TestDistributor.Instance.Handle (text));
		}

		[Fact]
		public void OneWayPivDeclarationIsUploadedAndAcceptedByTheDistributor()
		{
			var pivCase = (OneWayPivDeclarationCase) this.manager.AddCase (CaseType.OneWayPivDeclarationCase, DateTime.Now, CaseTests.LoadRequest (DomainId.AhvAvs), null);

			CaseTests.UploadUntil (pivCase, CaseState.DataUploaded);
			pivCase.ReleaseData ();

			Assert.False (pivCase.IsError);
			Assert.Equal (CaseState.DataReleased, pivCase.CurrentState);
			// A released declaration carries an identifier from the distributor that starts with
			// "D-".
			Assert.StartsWith ("D-", pivCase.DeclarationId);
		}

		[Theory]
		[InlineData ("DeclareSalary", CaseType.TwoWayPivDeclarationCase)]
		[InlineData ("SynchronizeContract", CaseType.TwoWayPivSynchronizationCase)]
		public void TwoWayPivCaseIsReleasedDownloadedSummarizedAndIntegrated(string operation, CaseType caseType)
		{
			// The BvgLpp request is loaded with its root renamed to the operation, so the same
			// sample serves both the declaration case and the synchronization case.
			var pivCase = (AbstractTwoWayCase) this.manager.AddCase (caseType, DateTime.Now, CaseTests.LoadRequest (DomainId.BvgLpp, operation), null);

			CaseTests.UploadUntil (pivCase, CaseState.DataUploaded);
			pivCase.ReleaseData ();
			pivCase.DownloadData ();

			Assert.False (pivCase.IsError);
			Assert.Equal (CaseState.DataDownloaded, pivCase.CurrentState);

			var input = Path.Combine (this.folder.FullName, "employees.txt");
			// One tab-separated employee record, written as the input that
			// SummaryFileWriter.ParseInputFile reads for the summary.
			File.WriteAllText (input, "7\t756.1234.5678.97\t\tExemple\tAnne\tF\t1980-05-01\tsingle\tA1\t2020-01-01\t\n");
			this.manager.SummaryFile = new FileInfo (Path.Combine (this.folder.FullName, "summary.txt"));
			pivCase.GenerateSummaryFile (this.manager, SummaryFileWriter.ParseInputFile (new FileInfo (input)));

			var summary = File.ReadAllText (this.manager.SummaryFile.FullName);
			Assert.Contains ("Caisse de pension Test", summary);
			Assert.Contains ("3000.00", summary);

			// A test case is marked integrated without writing an integration file.
			this.manager.OutputFolder = this.folder.CreateSubdirectory ("output");
			pivCase.IntegrateData (this.manager);
			Assert.Equal (CaseState.DataIntegrated, pivCase.CurrentState);
			Assert.Empty (this.manager.OutputFolder.GetFiles ());
		}

		[Fact]
		public void SynchronousContractRequestReadsTheSynchronousReply()
		{
			Assert.NotNull (TestDistributor.Instance);
			var text = File.ReadAllText (Path.Combine (AppDomain.CurrentDomain.BaseDirectory, "Data", "DeclareSalaryV4.xml"));
			// The text replacements turn the salary declaration sample into a SynchronizeContract
			// request before it is parsed.
			var request = SynchronizeContractSync.Parse (text.Replace ("20130514", "20090803").Replace ("DeclareSalary", "SynchronizeContract"));
			var engine = new BrirelioEngineFactory (BrirelioMode.Test, Language.French).CreateEngine (BrirelioVersion.V3);

			var response = request.GetResponse (engine.BuildSecuredWebService ());

			Assert.True (response.ValidateJobFinished ());
		}

		[Fact]
		public void CaseManagerStartsOnAMissingFolder()
		{
			// The subfolder is never created, and the manager must still start and report no
			// cases.
			var missing = new DirectoryInfo (Path.Combine (this.folder.FullName, "missing"));

			using (var manager = new BrirelioCaseManager (new BrirelioEngineFactory (BrirelioMode.Test, Language.French), missing))
			{
				Assert.Empty (manager.GetCases ());
			}
		}

		/// <summary>
		/// Uploads to the distributor stand-in and polls the status until the case reaches the state.
		/// </summary>
		private static void UploadUntil(AbstractOneWayCase pivCase, CaseState state)
		{
			Assert.NotNull (TestDistributor.Instance);
			pivCase.UploadData ();
			pivCase.AcceptData ();
			// Up to 100 polls 100 ms apart bound the wait at about 10 seconds; the loop leaves
			// early once the state is reached and does not fail on timeout, so callers assert the
			// state afterwards.
			for (var i = 0; i < 100 && pivCase.CurrentState != state; i++)
			{
				System.Threading.Thread.Sleep (100);
			}
		}

		/// <summary>
		/// The request of the sample payroll file for one receiver; a synchronization carries the
		/// same content under its own root element.
		/// </summary>
		internal static UploadRequest LoadRequest(DomainId receiver, string operation = "DeclareSalary")
		{
			var document = XDocument.Load (Path.Combine (AppDomain.CurrentDomain.BaseDirectory, "Data", "DeclareSalaryV4.xml"));
			// Only the local name of the root changes and its namespace is kept, so DeclareSalary
			// becomes SynchronizeContract in the same namespace before the V4 schema check.
			document.Root.Name = document.Root.Name.Namespace + operation;
			document.Validate (BrirelioVersion.V4);
			// Only the DeclareSalary branch needs the Cast, so that both branches of the
			// conditional have the type IEnumerable<UploadRequest>.
			var requests = operation == "DeclareSalary" ? new DeclareSalary (document, null).Split ().Cast<UploadRequest> () : new SynchronizeContract (document, null).Split ();
			// Single throws unless exactly one split request matches, and each request must list
			// exactly one processed receiver.
			return requests.Single (request => request.ProcessedReceivers ().Single ().DomainId == receiver);
		}

		private readonly DirectoryInfo folder;
		private readonly BrirelioCaseManager manager;
	}
}
