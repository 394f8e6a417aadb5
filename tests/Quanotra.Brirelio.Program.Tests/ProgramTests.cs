/*
 * Drives Program.Main end to end from xUnit tests. Run adds the same -casesFolder to every call,
 * so one command sees the cases another created. The constructor makes a unique temporary folder
 * and Dispose deletes it. The tests cover a summary for an unknown case, a PDF417 bar code read
 * back from the image, the cases browser on an empty folder, and a full PIV flow. In that flow a
 * WinForms timer clicks through the forms that createCase opens, and a shared distributor is
 * reached through an environment variable.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Quanotra.Brirelio.Engine.Case;
using Quanotra.Brirelio.Gui.Forms;
using Xunit;

namespace Quanotra.Brirelio.Program.Tests
{
	public class ProgramTests : IDisposable
	{
		public ProgramTests()
		{
			// A new GUID for each instance, and xUnit builds one instance per test, so tests never
			// share files.
			this.folder = Directory.CreateDirectory (Path.Combine (Path.GetTempPath (), "brirelio-" + Guid.NewGuid ()));
			this.outputFile = Path.Combine (this.folder.FullName, "output.txt");
		}

		public void Dispose()
		{
			// Recursive, so the cases folder and every output file go with it.
			this.folder.Delete (true);
		}

		[Fact]
		public void SummaryOfUnknownCaseWritesErrorAndLog()
		{
			var input = Path.Combine (this.folder.FullName, "employees.txt");
			// One tab-separated employee row. The case id "missing" used below names no case in
			// the empty cases folder, so the command has to fail.
			File.WriteAllText (input, "1\t756.1234.5678.97\t\tExemple\tAnne\tF\t1980-05-01\tsingle\t\t\t\n");

			this.Run ("-command=generateSummaryFile", "-outputFile=" + this.outputFile, "-summaryFile=" + Path.Combine (this.folder.FullName, "summary.txt"), "-inputFile=" + input, "-caseId=missing");

			var lines = File.ReadAllLines (this.outputFile);
			// The first line of the output file holds the status, and the exception log follows
			// it.
			Assert.Equal ("error", lines[0]);
			Assert.Contains (lines, line => line.StartsWith ("Exception"));
		}

		[Fact]
		public void BarCodeIsDrawnForThePerson()
		{
			var image = Path.Combine (this.folder.FullName, "person.png");

			this.Run ("-command=generateBarCode", "-inputFile=" + Path.Combine (AppDomain.CurrentDomain.BaseDirectory, "Data", "DeclareSalaryV4.xml"), "-personIndex=0", "-outputFile=" + image, "-outputFormat=png");

			using (var bitmap = new Bitmap (image))
			{
				// Only PDF417 is searched, with TryHarder set. The decoded text carries the
				// person's XML.
				var code = new ZXing.BarcodeReader { Options = { PossibleFormats = new[] { ZXing.BarcodeFormat.PDF_417 }, TryHarder = true } }.Decode (bitmap);
				Assert.Contains ("<sd:Lastname>Exemple</sd:Lastname>", code.Text);
			}
		}

		[Fact]
		public void BrowserOpensOnEmptyCasesFolder()
		{
			using (var manager = new BrirelioCaseManager (new BrirelioEngineFactory (BrirelioMode.Test, Language.French), this.folder))
			using (var form = new CasesBrowserForm (manager))
			{
				form.Show ();
				// Lets the message loop handle the Show before the checks read the form's state.
				Application.DoEvents ();

				Assert.True (form.Visible);
				Assert.Empty (manager.GetCases ());
				// The menu counts whether it is set as MainMenuStrip or only added as a child
				// control.
				Assert.NotNull (form.MainMenuStrip ?? form.Controls.OfType<MenuStrip> ().FirstOrDefault ());
				form.Close ();
			}
		}

		[Fact]
		public void PivCasesAreCreatedPolledReleasedDownloadedAndSummarized()
		{
			// Set before Main runs, so the engine can read the distributor address from it.
			Environment.SetEnvironmentVariable ("QUANOTRA_BRIRELIO_DISTRIBUTOR", ProgramTests.Distributor.BaseUri.ToString ());
			// HashSet.Add returns false for a form already seen, so the Where lets each creation
			// form through, and clicks it, only once.
			var created = new System.Collections.Generic.HashSet<Form> ();
			var ticks = 0;
			// A Windows Forms timer ticks only while a message loop runs, here the one inside the
			// createCase run below.
			using (var timer = new Timer { Interval = 200, Enabled = true })
			{
				// Creates each case from its creation form; the browser that follows releases the
				// cases once its own polling has moved them past DataSent (or gives up after 20 s).
				timer.Tick += (sender, e) =>
				{
					foreach (var form in Application.OpenForms.OfType<CaseCreationForm> ().Where (created.Add).ToList ())
					{
						((Button) form.Controls.Find ("buttonCreate", true).Single ()).PerformClick ();
					}
					foreach (var browser in Application.OpenForms.OfType<CasesBrowserForm> ().ToList ())
					{
						var cases = browser.CaseManager.GetCases ().Cast<AbstractTwoWayCase> ().ToList ();
						// The || short-circuits, so ++ticks counts only the ticks where the cases
						// are not all DataUploaded. 100 such ticks at 200 ms make the time limit.
						if (cases.All (c => c.CurrentState == CaseState.DataUploaded) || ++ticks == 100)
						{
							// Only cases whose state allows release are released. The others keep
							// their state.
							cases.Where (c => c.IsStateValidForDataRelease ()).ToList ().ForEach (c => c.ReleaseData ());
							browser.Close ();
						}
					}
				};
				this.Run ("-command=createCase", "-caseType=PivDeclaration", "-mode=Test", "-inputFile=" + Path.Combine (AppDomain.CurrentDomain.BaseDirectory, "Data", "DeclareSalaryV4.xml"), "-outputFolder=" + Path.Combine (this.folder.FullName, "out"));
			}

			// Runs after the GUI flow has released the cases. The block below expects the
			// background command to have left both cases in DataDownloaded.
			this.Run ("-command=backgroundExecution", "-mode=Test", "-outputFile=" + this.outputFile);

			string caseId;
			using (var manager = new BrirelioCaseManager (new BrirelioEngineFactory (BrirelioMode.Test, Language.French), new DirectoryInfo (Path.Combine (this.folder.FullName, "cases"))))
			{
				// Exactly two cases are expected, compared in the order GetCases returns them.
				Assert.Equal (new[] { CaseState.DataDownloaded, CaseState.DataDownloaded }, manager.GetCases ().Select (c => c.CurrentState).ToArray ());
				// Single throws unless exactly one case goes to the BvgLpp domain. Its id feeds
				// the summary command.
				caseId = manager.GetCases ().Single (c => c.Receiver.DomainId == Quanotra.Brirelio.Model.DomainId.BvgLpp).Id;
			}
			var input = Path.Combine (this.folder.FullName, "employees.txt");
			var summary = Path.Combine (this.folder.FullName, "summary.txt");
			File.WriteAllText (input, "7\t756.1234.5678.97\t\tExemple\tAnne\tF\t1980-05-01\tsingle\tA1\t2020-01-01\t\n");
			this.Run ("-command=generateSummaryFile", "-mode=Test", "-outputFile=" + this.outputFile, "-summaryFile=" + summary, "-inputFile=" + input, "-caseId=" + caseId);

			var lines = File.ReadAllLines (summary);
			// The summary holds tab-separated label and value lines with French labels. The
			// company comes from the declaration, and 7, the number and A1 come from the employee
			// row.
			Assert.Contains ("Nom de l'entreprise\tMuster SA", lines);
			Assert.Contains ("N° dans le logiciel\t7", lines);
			Assert.Contains ("N° d'assuré\t756.1234.5678.97", lines);
			Assert.Contains ("Codes LPP déclarés\tA1", lines);
		}

		private void Run(params string[] arguments)
		{
			// Every command gets the same cases folder under the test folder.
			Program.Main (new[] { "-casesFolder=" + Path.Combine (this.folder.FullName, "cases") }.Concat (arguments).ToArray ());
		}

		/// <summary>
		/// One distributor stand-in for the test run: the engine reads its address once.
		/// </summary>
		private static readonly SalaryDistributor.Distributor Distributor = new SalaryDistributor.Distributor (8459);

		private readonly DirectoryInfo folder;
		private readonly string outputFile;
	}
}
