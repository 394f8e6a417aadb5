/*
 * Exercises the XGen program and its script engine. Program tests start XGen.exe under mono in a
 * copy of the sample folder and check exit codes, the log and the written files. Script tests
 * write test.xgen and run it in this process through Engine.Execute, capturing console output.
 * Form tests load transmission reports into the result, options, completion and substitution forms
 * and read their state back. The distributor collection keeps xUnit from running these tests in
 * parallel with each other, which matters because Execute swaps the process-wide console writers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using Quanotra.Brirelio;
using Quanotra.XGen.Commands;
using Xunit;
using ZXing;

namespace Quanotra.XGen.Tests
{
	/// <summary>
	/// The XGen jobs: the program as the payroll program starts it, and its script engine, forms and
	/// upload in this process.
	/// </summary>
	[Collection ("distributor")]
	public class XGenTests
	{
		/// <summary>
		/// The Sample folder from the test output is copied with its subfolders into a new
		/// temporary folder for each test, so tests can change files without touching the
		/// originals.
		/// </summary>
		public XGenTests()
		{
			this.folder = System.IO.Path.Combine (System.IO.Path.GetTempPath (), "xgen-" + Guid.NewGuid ().ToString ("N"));
			Directory.CreateDirectory (this.folder);

			foreach (var file in Directory.GetFiles (System.IO.Path.Combine (XGenTests.BaseDirectory, "Sample"), "*", SearchOption.AllDirectories))
			{
				// The part of the path after the sample folder and its separator, hence the + 1,
				// is appended to the test folder.
				var target = System.IO.Path.Combine (this.folder, file.Substring (System.IO.Path.Combine (XGenTests.BaseDirectory, "Sample").Length + 1));
				Directory.CreateDirectory (System.IO.Path.GetDirectoryName (target));
				System.IO.File.Copy (file, target);
			}
		}

		[Fact]
		public void Program_Offline_WritesTheEivFileAndExitsWithZero()
		{
			Assert.Equal (0, this.RunXGen ("declaration.xgen xgen.log -offline"));

			// Besides the log, an offline run writes the eiv declaration and the person-1 image.
			Assert.Contains ("OK: EIV created succesfully.", System.IO.File.ReadAllText (this.File ("xgen.log")));
			Assert.Contains ("<HR-RC-Name", System.IO.File.ReadAllText (this.File ("declaration.eiv")));
			Assert.True (System.IO.File.Exists (this.File ("person-1.png")));
		}

		[Fact]
		public void Program_ScriptError_ExitsWithOneAndLogsTheMessage()
		{
			System.IO.File.WriteAllText (this.File ("bad.xgen"), "write \"start\"\nfly to the moon\n");

			Assert.Equal (1, this.RunXGen ("bad.xgen xgen.log -offline"));

			var log = System.IO.File.ReadAllText (this.File ("xgen.log"));
			Assert.Contains ("start", log);
			Assert.Contains ("bad.xgen(2): Unknown command: fly to the moon", log);
		}

		[Fact]
		public void Program_InstallCertificates_FillsTheUserStores()
		{
			// Matching certificates are removed first, so the later removals return true only if
			// this run installed them.
			XGenTests.RemoveFromStore (StoreName.My, "CN=Test ELM22 sender");
			XGenTests.RemoveFromStore (StoreName.Root, "CN=Test Distributor CA");

			Assert.Equal (0, this.RunXGen ("-install-certificates"));

			Assert.True (XGenTests.RemoveFromStore (StoreName.My, "CN=Test ELM22 sender"));
			Assert.True (XGenTests.RemoveFromStore (StoreName.Root, "CN=Test Distributor CA"));
		}

		[Fact]
		public void Upload_WithDataLog_WritesTransmissionAndHtmlReports()
		{
			this.Script ("brirelio option data log to \"{0}\"\nbrirelio option report to \"{1}\"\nbrirelio upload \"{2}\" with monitoring id 4711", this.File ("declaration.xml"), this.File ("report.htm"), this.File ("declaration.xml"));
			var uploads = 0;
			// The callback counts each executed upload command, so the test can check that it ran
			// exactly once.
			Engine.RegisterCommandCallback ("brirelio upload", (sender, e) => uploads++);

			// The script output is the assertion message, so a failure shows what the engine
			// printed.
			Assert.True (this.Execute (out var output), output);

			Assert.Equal (1, uploads);
			// The data log goes to a folder named after the source file with (brirelio log)
			// appended; it holds one report whose HTML was also written to report.htm.
			var report = TransmissionReport.LoadReports (this.File ("declaration (brirelio log)"), false).Single ();
			Assert.Equal ("OK", report[TransmissionReport.Strings.Status]);
			Assert.Contains ("http://127.0.0.1/completion/", report.Html);
			Assert.Equal (report.Html, System.IO.File.ReadAllText (this.File ("report.htm")));

			using (var form = new BrirelioResultForm ())
			{
				form.Load (new TransmissionReport (TransmissionReport.LastPath));
				// For the report at LastPath, the status text reports 0 errors and 1 warning.
				Assert.Equal ("Le transfert s'est déroulé avec succès. Attention: 0 erreur(s), 1 avertissement(s)", form.StatusText);
				Assert.Contains ("CantonalTaxAdministration", form.MessagesText);
			}
		}

		[Fact]
		public void OptionsAndCompletionForms_ListReportsAndOpenTheHtml()
		{
			// The source path is set before BrirelioLogPath is read, and the report is saved under
			// that path so the options form finds one transmission.
			BrirelioOption3Command.DefineSourcePath (this.File ("declaration.xml"));
			var report = TransmissionReport.CreateOfflineReport ("urn:uuid:1");
			report.AttachHtml ("<html>done</html>");
			report.Save (System.IO.Path.Combine (BrirelioOption3Command.BrirelioLogPath, "1.info"));

			using (var options = new BrirelioOptionsForm ())
			{
				Assert.Equal (1, options.TransmissionCount);
				// Show is needed because PerformClick does nothing on a button that cannot be
				// selected, as on a form that is not visible.
				options.Show ();
				options.Controls.OfType<Button> ().First (b => b.Text == "Compléter...").PerformClick ();
				Assert.True (options.CompletionRequested);
			}

			using (var completion = new BrirelioCompletionForm ())
			{
				completion.Load (TransmissionReport.LoadReports (BrirelioOption3Command.BrirelioLogPath, false).Single ());
				// The file at HtmlPath holds the HTML attached to the report.
				Assert.Equal ("<html>done</html>", System.IO.File.ReadAllText (completion.HtmlPath));
			}
		}

		[Fact]
		public void SubstitutionForm_SpecificChoice_NeedsASelectedReport()
		{
			var reports = new List<TransmissionReport> { TransmissionReport.CreateOfflineReport ("urn:uuid:1"), TransmissionReport.CreateOfflineReport ("urn:uuid:2") };

			using (var form = new BrirelioSubstForm (reports[0].SendDate, reports))
			{
				var ok = (Button) form.Controls.Find ("buttonOk", true).Single ();
				// The first report is active at first; choosing the specific substitution disables
				// OK until a request is picked in the combo box.
				Assert.Equal ("urn:uuid:1", form.ActiveReport.RequestId);

				((RadioButton) form.Controls.Find ("radioButtonSubstSpecific", true).Single ()).Checked = true;
				Assert.False (ok.Enabled);

				((ComboBox) form.Controls.Find ("comboBoxRequests", true).Single ()).SelectedIndex = 1;
				Assert.True (ok.Enabled);
				Assert.True (form.UseSubstitution);
				// Picking index 1 makes the second report active.
				Assert.Equal ("urn:uuid:2", form.ActiveReport.RequestId);
			}
		}

		[Fact]
		public void TaxBarCode_CarriesTheCompressedTaxSalaryOfThePerson()
		{
			this.Script ("brirelio transform \"{0}\" to png bar code \"{1}\" for person 1", this.File ("declaration.xml"), this.File ("tax.png"));
			Assert.True (this.Execute (out var output), output);

			// The png is decoded as PDF417; its text is turned back into bytes with ISO-8859-1,
			// one byte per character, and inflated as raw deflate data to get the JSON.
			var result = new BarcodeReader { Options = { PossibleFormats = new[] { BarcodeFormat.PDF_417 }, TryHarder = true } }.Decode (new Bitmap (this.File ("tax.png")));
			var bytes = Encoding.GetEncoding ("ISO-8859-1").GetBytes (result.Text);
			using (var reader = new StreamReader (new DeflateStream (new MemoryStream (bytes), CompressionMode.Decompress)))
			{
				var json = reader.ReadToEnd ();
				Assert.Contains ("\"GrossIncome\":\"84000.00\"", json);
				Assert.Contains ("\"Lastname\":\"Muster\"", json);
			}

			// A person number the declaration does not hold makes Execute return false with a
			// message naming it.
			this.Script ("brirelio transform \"{0}\" to png bar code \"{1}\" for person 99", this.File ("declaration.xml"), this.File ("tax.png"));
			Assert.False (this.Execute (out output));
			Assert.Contains ("Person 99 not found", output);
		}

		[Fact]
		public void Script_LoopsBranchesAndMapsOverData_AndValidatesTheBuiltXml()
		{
			System.IO.File.WriteAllText (this.File ("staff.txt"), "anna: 1980\nbeat: 1975\ncarla: 1990\n");
			// Script passes the text through string.Format, so doubled braces become the script's
			// single-brace placeholders and {0} and {1} become file paths.
			this.Script (string.Join ("\n",
				"load from file \"{0}\" into dict staff",
				"<sd:root xmlns:sd=\"http://www.brirelio.ch/schema/sd/20051002/SalaryDeclaration\">",
				"foreach p in staff",
				"if p gt-num 1985",
				"write \"{{p.$name$}} young\"",
				"else",
				"map p to kind:",
				"1980 => \"eighties\"",
				"else => \"older\"",
				"write \"{{p.$name$}} {{kind}}\"",
				"end",
				"<sd:Person>{{p.$name$}} & co</sd:Person>",
				"if p == 1975 exit loop",
				"end",
				"</sd:root>",
				"write \"count {{count(staff)}}\"",
				"validate xml document using xsd from \"{1}\"",
				"if validation failed",
				"write \"invalid\"",
				"end"), this.File ("staff.txt"), this.File ("XSD"));

			Assert.True (this.Execute (out var output), output);
			// Trace: anna 1980 is not above 1985 and maps to eighties, beat 1975 falls to else,
			// then the loop exits on 1975, so carla is never written while count still sees three
			// entries. The built XML fails validation, and the filter drops the engine's
			// validation lines so only the script's writes remain.
			Assert.Equal (new[] { "anna eighties", "beat older", "count 3", "invalid" }, output.Split (new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).Where (x => !x.StartsWith (" ") && !x.Contains ("XML") && !x.Contains ("---") && !x.Contains ("element") && !x.Contains (":")).ToArray ());
		}

		[Fact]
		public void Script_DateComparison_TakesBothDateForms()
		{
			// The first comparison uses day-month-year on both sides; the second sets a year-first
			// date against a day-first one.
			this.Script ("if \"05-01-2025\" lt-date \"25-09-2025\"\nwrite \"lt\"\nend\nif \"2025-09-25\" gt-date \"05-01-2025\"\nwrite \"gt\"\nend");

			Assert.True (this.Execute (out var output), output);
			Assert.Equal (new[] { "lt", "gt" }, output.Split (new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
		}

		[Fact]
		public void Script_LoadXmlFrom_EscapedBraceAndBomFile_AreReadAsWritten()
		{
			System.IO.File.WriteAllText (this.File ("in.xml"), "<a/>");
			System.IO.File.WriteAllText (this.File ("staff.txt"), "anna: 1980\n", new UTF8Encoding (true));
			// After formatting, the script holds \{x}, which the engine prints as a literal {x};
			// the staff file starts with a UTF-8 byte order mark, and the key anna must still be
			// found.
			this.Script ("load xml from \"{0}\"\nload from file \"{1}\" into dict staff\nwrite \"\\{{x}} {{staff.anna}}\"", this.File ("in.xml"), this.File ("staff.txt"));

			Assert.True (this.Execute (out var output), output);
			Assert.Equal ("{x} 1980", output.Trim ());
		}

		[Fact]
		public void Script_ElementWithDefaultNamespace_IsClosed()
		{
			this.Script ("<DeclareSalary xmlns=\"urn:x\">\n</DeclareSalary>");

			Assert.True (this.Execute (out var output), output);
		}

		[Fact]
		public void Script_DecimalCharacterReferenceInText_IsDecoded()
		{
			this.Script ("<a>(x&#41;</a>");
			// The parser is run directly rather than through Engine so that the built XML document
			// can be inspected.
			var parser = new ScriptParser (ScriptSource.Load (this.File ("test.xgen"), Encoding.UTF8), new DataProvider ());
			parser.Run ();

			Assert.Equal ("(x)", parser.XmlProducer.Document.Root.Value);
		}

		[Fact]
		public void LoadReports_LatestReportFirst()
		{
			TransmissionReport.CreateOfflineReport ("urn:uuid:older").Save (this.File ("b.info"));
			// b.info is dated one minute back, so the report saved in a.info is the latest.
			System.IO.File.SetLastWriteTimeUtc (this.File ("b.info"), DateTime.UtcNow.AddMinutes (-1));
			TransmissionReport.CreateOfflineReport ("urn:uuid:latest").Save (this.File ("a.info"));

			Assert.Equal (new[] { "urn:uuid:latest", "urn:uuid:older" }, TransmissionReport.LoadReports (this.folder, false).Select (x => x.RequestId));
		}

		[Fact]
		public void Script_WithUnclosedBlock_Fails()
		{
			// The if block has no end line.
			this.Script ("if 1 == 1\nwrite \"x\"");

			Assert.False (this.Execute (out var output));
			Assert.Contains ("Missing 'end' for 'if'", output);
		}

		private static string BaseDirectory
		{
			get
			{
				return AppDomain.CurrentDomain.BaseDirectory;
			}
		}

		private string File(string name)
		{
			return System.IO.Path.Combine (this.folder, name);
		}

		private void Script(string format, params object[] args)
		{
			System.IO.File.WriteAllText (this.File ("test.xgen"), string.Format (format, args));
		}

		private bool Execute(out string output)
		{
			// Output and error both go into one StringWriter, so the returned text holds the
			// engine's messages in the order they were written.
			var writer = new StringWriter ();
			var console = Console.Out;
			var error = Console.Error;
			Console.SetOut (writer);
			Console.SetError (writer);
			try
			{
				// Every script run this way gets $is-offline$ set to false.
				return Engine.Execute (new[] { this.File ("test.xgen") }, new Dictionary<string, string> { ["$is-offline$"] = "false" });
			}
			finally
			{
				// The console writers are restored in finally even when Engine.Execute throws, so
				// later tests print normally.
				Console.SetOut (console);
				Console.SetError (error);
				output = writer.ToString ();
			}
		}

		private int RunXGen(string arguments)
		{
			// XGen.exe runs under mono with the test folder as working directory, so the relative
			// file names in the arguments resolve there.
			var info = new ProcessStartInfo ("mono", "\"" + System.IO.Path.Combine (XGenTests.BaseDirectory, "XGen.exe") + "\" " + arguments) { UseShellExecute = false, WorkingDirectory = this.folder };
			using (var process = Process.Start (info))
			{
				// Waits at most 60000 ms, that is 60 seconds, and fails the test if the program is
				// still running.
				Assert.True (process.WaitForExit (60000));
				return process.ExitCode;
			}
		}

		private static bool RemoveFromStore(StoreName name, string subject)
		{
			var store = new X509Store (name, StoreLocation.CurrentUser);
			store.Open (OpenFlags.ReadWrite);
			// Finds by exact subject distinguished name, including certificates that are not
			// valid; the return value reports whether any were found and removed.
			var found = store.Certificates.Find (X509FindType.FindBySubjectDistinguishedName, subject, false);
			store.RemoveRange (found);
			store.Close ();
			return found.Count > 0;
		}

		/// <summary>
		/// The per-test temporary folder that holds the sample copy and every file a test writes.
		/// </summary>
		private readonly string folder;
	}
}
