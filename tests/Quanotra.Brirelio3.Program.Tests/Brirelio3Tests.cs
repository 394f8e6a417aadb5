/*
 * Exercises Brirelio3 end to end: case creation and persistence, the batch program, WinForms
 * screens, connectivity checks, schema validation and bar code generation. Each test gets a
 * temporary folder holding a cases folder for the manager and an output folder; Dispose clears
 * BRIRELIO3_DISTRIBUTOR_URL and deletes the folder. Tests that need the distributor start a
 * SalaryDistributor on a fixed local port and point that variable at it before building the
 * engine. RunBatch starts the program executable under mono and returns the trimmed content of the
 * output file it is told to write.
 */
using Quanotra.Common.Support;
using Quanotra.Brirelio3.Engine;
using Quanotra.Brirelio3.Engine.Case;
using Quanotra.Brirelio3.Engine.Check;
using Quanotra.Brirelio3.Engine.Message;
using Quanotra.Brirelio3.Gui.Forms;
using System;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;
using Xunit;

namespace Quanotra.Brirelio3.Tests
{
	public sealed class Brirelio3Tests : IDisposable
	{
		public Brirelio3Tests()
		{
			this.folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "brirelio3-" + Guid.NewGuid()));
			this.manager = new BrirelioCaseManager(this.folder.CreateSubdirectory("cases")) { OutputFolder = this.folder.CreateSubdirectory("out") };
		}

		public void Dispose()
		{
			// Clearing the variable keeps one test's distributor address from reaching the next
			// test.
			Environment.SetEnvironmentVariable("BRIRELIO3_DISTRIBUTOR_URL", null);
			this.folder.Delete(true);
		}

		[Fact]
		public void BackgroundExecutionWritesTheNumberOfUpdatedCases()
		{
			// Each distributor test uses its own port (8471, 8473, 8474 and 8475), while 8472 is
			// left without a distributor for the failing ping.
			using (var distributor = new SalaryDistributor.Distributor(8475))
			{
				Environment.SetEnvironmentVariable("BRIRELIO3_DISTRIBUTOR_URL", distributor.BaseUri.ToString());
				var engine = new BrirelioEngine(BrirelioEngineMode.Test, Language.French);
				var pivCase = this.manager.CreateTwoWayDeclarationCase(engine, this.LoadRequest(), null);
				pivCase.UploadData(engine);
				pivCase.NotifyThatDataHasBeenReleased();

				// The batch output "1" is the count of cases it updated; rereading the folder with
				// a new manager shows the change was saved as DataDownloaded.
				Assert.Equal("1", this.RunBatch("-command=backgroundExecution -casesFolder=\"" + this.manager.Folder.FullName + "\""));
				var reread = (TwoWayPivDeclarationCase)new BrirelioCaseManager(this.manager.Folder).GetCases().Single();
				Assert.Equal(TwoWayPivDeclarationCase.State.DataDownloaded, reread.CurrentState);
			}
		}

		[Fact]
		public void GenerateSummaryFileReportsAnErrorForAnUnknownCase()
		{
			var input = Path.Combine(this.folder.FullName, "employees.txt");
			File.WriteAllText(input, "");
			// The empty input file and the caseId none, which matches no case, make the command
			// write an error report that still carries a Date line.
			var output = this.RunBatch("-command=generateSummaryFile -casesFolder=\"" + this.manager.Folder.FullName + "\" -summaryFile=\"" + Path.Combine(this.folder.FullName, "summary", "s.txt") + "\" -inputFile=\"" + input + "\" -caseId=none");
			Assert.StartsWith("error", output);
			Assert.Contains("Date      :", output);
		}

		[Fact]
		public void BrowserFormListsTheCases()
		{
			var engine = new BrirelioEngine(BrirelioEngineMode.Test, Language.French);
			this.manager.CreateEivDeclarationCase(engine, this.LoadRequest(), null).GenerateEivFile(engine);
			using (var form = new CasesBrowserForm(engine, this.manager))
			{
				form.Show();
				// DoEvents processes the window messages queued by Show before the grid rows are
				// counted.
				System.Windows.Forms.Application.DoEvents();
				// Find searches nested controls, and Single requires exactly one control with that
				// name.
				Assert.Equal(1, ((System.Windows.Forms.DataGridView)form.Controls.Find("dataGridViewCases", true).Single()).Rows.Count);
			}
		}

		[Fact]
		public void CreateCaseSavesASignedEivFileAndFinishEndsTheCase()
		{
			var engine = new BrirelioEngine(BrirelioEngineMode.Test, Language.French);
			var eivCase = this.manager.CreateEivDeclarationCase(engine, this.LoadRequest(), null);
			eivCase.GenerateEivFile(engine);

			Assert.Equal(EivDeclarationCase.State.EivFileGenerated, eivCase.CurrentState);
			// A SignatureValue element in the file marks it as signed; after Finish, a fresh
			// manager reads the case back in FinalState.
			Assert.Contains("SignatureValue", File.ReadAllText(eivCase.EivFile.FullName));
			eivCase.Finish();
			var reread = (EivDeclarationCase)new BrirelioCaseManager(this.manager.Folder).GetCases().Single();
			Assert.Equal(EivDeclarationCase.State.FinalState, reread.CurrentState);
		}

		[Fact]
		public void PivDeclarationIsUploadedReleasedDownloadedIntegratedAndSummarized()
		{
			using (var distributor = new SalaryDistributor.Distributor(8474))
			{
				Environment.SetEnvironmentVariable("BRIRELIO3_DISTRIBUTOR_URL", distributor.BaseUri.ToString());
				var engine = new BrirelioEngine(BrirelioEngineMode.Test, Language.French);
				var pivCase = this.manager.CreateTwoWayDeclarationCase(engine, this.LoadRequest(), null);

				pivCase.UploadData(engine);
				Assert.Equal(TwoWayPivDeclarationCase.State.DataUploaded, pivCase.CurrentState);
				pivCase.NotifyThatDataHasBeenReleased();
				pivCase.DownloadData(engine);
				Assert.Equal(TwoWayPivDeclarationCase.State.DataDownloaded, pivCase.CurrentState);

				pivCase.IntegrateData(this.manager);
				Assert.Equal(TwoWayPivDeclarationCase.State.DataIntegrated, pivCase.CurrentState);
				// Integration must leave at least one file or folder in the output folder set in
				// the constructor.
				Assert.NotEmpty(this.manager.OutputFolder.GetFileSystemInfos());

				this.manager.SummaryFile = new FileInfo(Path.Combine(this.folder.FullName, "summary.txt"));
				// The summary is built from one employee given in code, and that employee's last
				// name must appear in the summary file.
				pivCase.GenerateSummaryFile(this.manager, new[] { new Quanotra.Brirelio3.Engine.Data.Employee(7, "756.1234.5678.97", null, "Muster", "Anna", Quanotra.Brirelio3.Engine.Data.Sex.F, new DateTime(1980, 5, 1), Quanotra.Brirelio3.Engine.Data.CivilStatus.Single, new[] { "A1" }, new DateTime[0], new DateTime[0]) });
				Assert.Contains("Muster", File.ReadAllText(this.manager.SummaryFile.FullName));
			}
		}

		[Fact]
		public void UploadDetailsShowAReceiverStillProcessing()
		{
			var receiver = new Quanotra.Brirelio3.Engine.Data.EndReceiverSwissFederalStatisticalOffice();
			var request = new Quanotra.Brirelio3.Engine.Data.UploadRequest("Q-1", DateTime.Now, null, true, false, null, receiver);
			var notifications = new Quanotra.Brirelio3.Engine.Data.Notifications(new Quanotra.Brirelio3.Engine.Data.Notification[0], new Quanotra.Brirelio3.Engine.Data.Notification[0]);
			// Request and response are built in memory with a processing plausibility result for
			// the receiver, so no distributor is needed; the control must show the French
			// processing text somewhere in its tree.
			var response = new Quanotra.Brirelio3.Engine.Data.UploadResponse("R-1", DateTime.Now, null, "D-1", null, notifications, new[] { new Quanotra.Brirelio3.Engine.Data.PlausibilityResultProcessing(receiver) });

			using (var control = new Quanotra.Brirelio3.Gui.UserControls.UploadDataUserControl(request, response))
			{
				Assert.Contains(Descendants(control), c => c.Text == "Traitement en cours");
			}
		}

		[Fact]
		public void PingCheckGetsTheDistributorTime()
		{
			using (var distributor = new SalaryDistributor.Distributor(8471))
			{
				Environment.SetEnvironmentVariable("BRIRELIO3_DISTRIBUTOR_URL", distributor.BaseUri.ToString());
				var ping = new PingCheck(new BrirelioEngine(BrirelioEngineMode.Test, Language.French));
				ping.Execute();
				Assert.True(ping.IsSuccess, ping.ErrorOccured ? ping.Error.ToString() : "");
				// The time the ping reads must be within one minute of the local clock.
				Assert.True(Math.Abs((ping.ResultTime - DateTime.Now).TotalMinutes) < 1);
			}
		}

		[Fact]
		public void InteroperabilityCheckFromTheAdvancedScreenSucceeds()
		{
			using (var distributor = new SalaryDistributor.Distributor(8473))
			{
				Environment.SetEnvironmentVariable("BRIRELIO3_DISTRIBUTOR_URL", distributor.BaseUri.ToString());
				using (var form = new InteroperabilityCheckForm(new BrirelioEngine(BrirelioEngineMode.Test, Language.French), this.manager))
				{
					form.Show();
					((System.Windows.Forms.Button)form.Controls.Find("buttonTest", true).Single()).PerformClick();
					Assert.Equal("Succès", form.Controls.Find("textBoxResult", true).Single().Text);
				}
			}
		}

		[Fact]
		public void PingWithoutDistributorReportsTheError()
		{
			// No distributor listens on port 8472, so the ping must report an error and no
			// success.
			Environment.SetEnvironmentVariable("BRIRELIO3_DISTRIBUTOR_URL", "http://127.0.0.1:8472/");
			var ping = new PingCheck(new BrirelioEngine(BrirelioEngineMode.Test, Language.French));
			ping.Execute();
			Assert.True(ping.ErrorOccured);
			Assert.False(ping.IsSuccess);
		}

		[Fact]
		public void ValidationRefusesADeclarationWithoutRequestContext()
		{
			var xml = XDocument.Load(DataFile("declaration.xml"));
			// Removing the root's first child, the request context by the test name, must make
			// schema validation throw.
			xml.Root.Elements().First().Remove();
			Assert.Throws<XmlSchemaValidationException>(() => XmlValidation.BuildXmlValidator().Validate(xml));
		}

		[Fact]
		public void GenerateBarCodeDrawsTheChosenPerson()
		{
			var output = Path.Combine(this.folder.FullName, "code.png");
			// The second argument selects the person; the PDF417 reader with TryHarder must find
			// the last name inside the drawn code, and "1" throws ArgumentOutOfRangeException
			// since the sample yields no person at that index.
			Quanotra.Brirelio2.BarCodeGenerator.GenerateBarCode(DataFile("declaration.xml"), "0", output, ImageFormat.Png);
			var code = new ZXing.BarcodeReader { Options = { PossibleFormats = new[] { ZXing.BarcodeFormat.PDF_417 }, TryHarder = true } }.Decode(new System.Drawing.Bitmap(output));
			Assert.Contains("<sd:Lastname>Muster</sd:Lastname>", code.Text);
			Assert.Throws<ArgumentOutOfRangeException>(() => Quanotra.Brirelio2.BarCodeGenerator.GenerateBarCode(DataFile("declaration.xml"), "1", output, ImageFormat.Png));
		}

		private string RunBatch(string arguments)
		{
			var outputFile = Path.Combine(this.folder.FullName, "result.txt");
			var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Quanotra.Brirelio3.Program.exe");
			// The program writes its result to the file named in -outputFile, which is read once
			// the process exits.
			using (var process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments + " -outputFile=\"" + outputFile + "\"") { UseShellExecute = false }))
			{
				// The process must exit within 30 seconds or the test fails.
				Assert.True(process.WaitForExit(30000));
			}
			return File.ReadAllText(outputFile).Trim();
		}

		private SalaryDeclarationRequest LoadRequest()
		{
			// Single requires the sample declaration to split into exactly one request.
			return new SalaryDeclarationRequest(XDocument.Load(DataFile("declaration.xml"))).Split().Single();
		}

		private static System.Collections.Generic.IEnumerable<System.Windows.Forms.Control> Descendants(System.Windows.Forms.Control control)
		{
			// Depth first: each child is followed by its own descendants, and the control passed
			// in is not itself included.
			return control.Controls.Cast<System.Windows.Forms.Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
		}

		private static string DataFile(string name)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);
		}

		private readonly DirectoryInfo folder;
		private readonly BrirelioCaseManager manager;
	}
}
