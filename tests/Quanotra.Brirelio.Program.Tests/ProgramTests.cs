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
			this.folder = Directory.CreateDirectory (Path.Combine (Path.GetTempPath (), "brirelio-" + Guid.NewGuid ()));
			this.outputFile = Path.Combine (this.folder.FullName, "output.txt");
		}

		public void Dispose()
		{
			this.folder.Delete (true);
		}

		[Fact]
		public void BackgroundExecutionOnEmptyFolderCountsNoDownload()
		{
			this.Run ("-command=backgroundExecution", "-outputFile=" + this.outputFile);

			Assert.Equal ("0", File.ReadAllText (this.outputFile).Trim ());
		}

		[Fact]
		public void SummaryOfUnknownCaseWritesErrorAndLog()
		{
			var input = Path.Combine (this.folder.FullName, "employees.txt");
			File.WriteAllText (input, "1\t756.1234.5678.97\t\tExemple\tAnne\tF\t1980-05-01\tsingle\t\t\t\n");

			this.Run ("-command=generateSummaryFile", "-outputFile=" + this.outputFile, "-summaryFile=" + Path.Combine (this.folder.FullName, "summary.txt"), "-inputFile=" + input, "-caseId=missing");

			var lines = File.ReadAllLines (this.outputFile);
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
				Assert.True (bitmap.Width > 100);
			}
		}

		[Fact]
		public void BrowserOpensOnEmptyCasesFolder()
		{
			using (var manager = new BrirelioCaseManager (new BrirelioEngineFactory (BrirelioMode.Test, Language.French), this.folder))
			using (var form = new CasesBrowserForm (manager))
			{
				form.Show ();
				Application.DoEvents ();

				Assert.True (form.Visible);
				Assert.Empty (manager.GetCases ());
				Assert.NotNull (form.MainMenuStrip ?? form.Controls.OfType<MenuStrip> ().FirstOrDefault ());
				form.Close ();
			}
		}

		private void Run(params string[] arguments)
		{
			Program.Main (new[] { "-casesFolder=" + Path.Combine (this.folder.FullName, "cases") }.Concat (arguments).ToArray ());
		}

		private readonly DirectoryInfo folder;
		private readonly string outputFile;
	}
}
