/*
 * Runs a WinForms program that reads one command from the command line and carries it out. Main
 * logs the start and wraps Run, which installs process-wide exception handlers, configures
 * WinForms and then routes the command. Bar code generation goes to the Brirelio2 generator. The
 * Brirelio3 commands share an engine and a case manager, built from the cases folder, language and
 * mode. Browsing and case creation open forms through RunForm. Background download and summary
 * generation run without a form and report through TryExecution, which always writes a result or
 * an error block to the manager's output file, so that file must be set before TryExecution runs.
 */
using Quanotra.Common.Support;
using Quanotra.Brirelio2;
using Quanotra.Brirelio3.Engine;
using Quanotra.Brirelio3.Engine.Case;
using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.Engine.Message;
using Quanotra.Brirelio3.Gui;
using Quanotra.Brirelio3.Gui.Forms;
using Quanotra.Brirelio3.ToolBox;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using ThreadState = System.Threading.ThreadState;
using Command = Quanotra.Brirelio.Program.Command;
using CaseType = Quanotra.Brirelio.Program.CaseType;

namespace Quanotra.Brirelio3.Program
{
	public static class Program
	{
		
		/// <summary>
		/// WinForms needs a single-threaded apartment on the UI thread for its dialogs, clipboard
		/// and other COM-based features.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			try
			{
				Log.Instance.WriteHeader(() => "Start of program");
				Log.Instance.Write(() => "Command line arguments: " + Tools.Join(args, " "));
				Log.Instance.Write(() => "Working directory: " + Directory.GetCurrentDirectory ());

				Program.Run ();

				Log.Instance.WriteHeader(() => "End of program");
			}
			catch (Exception e)
			{
				Log.Instance.Write(() => "Uncaught exception:\n" + ErrorManager.GetLogMessage (System.DateTime.Now, e));
				// The exception is logged here and then thrown again, so the failure still ends
				// the program.
				throw e;
			}
		}

		private static void Run()
		{
			// The handlers are registered before any form exists. CatchException sends exceptions
			// from the UI thread to ThreadException, and other threads reach the AppDomain
			// handler; both paths end in HandleException.
			System.Windows.Forms.Application.ThreadException += Program.HandleApplicationThreadException;
			// SetUnhandledExceptionMode must be called before the first window is created, or
			// WinForms throws InvalidOperationException.
			System.Windows.Forms.Application.SetUnhandledExceptionMode(System.Windows.Forms.UnhandledExceptionMode.CatchException);
			AppDomain.CurrentDomain.UnhandledException += Program.HandleCurrentDomainUnhandledException;
			Log.Instance.Write(() => "Global exception catcher set up");

			System.Windows.Forms.Application.EnableVisualStyles();
			// This must also run before any window is created.
			System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
			Log.Instance.Write(() => "Winforms configuration set up");


			var command = CommandLine.GetCommand ();
			Log.Instance.Write (() => "Command parsed: " + command);


			// Bar code generation goes through the Brirelio2 path and needs no cases folder,
			// language or mode. Any other command reaches the plain exception below.
			if (Program.IsBrirelio2Command (command))
				Program.LaunchBrirelio2Command (command);

			else if (Program.IsBrirelio3Command (command))
				Program.LaunchBrirelio3Command (command);

			else
				throw new Exception ();
		}

		private static bool IsBrirelio2Command(Command command)
		{
			// Only GenerateBarCode is routed to Brirelio2.
			return command == Command.GenerateBarCode;
		}

		private static bool IsBrirelio3Command(Command command)
		{
			// These four commands share the engine and case manager setup in
			// LaunchBrirelio3Command.
			return (command == Command.BackgroundExecution || command == Command.Browse || command == Command.CreateCase || command == Command.GenerateSummaryFile);
		}

		/// <summary>
		/// Sets both the formatting culture and the UI culture of the current thread, so forms
		/// created later on this thread pick up the chosen language.
		/// </summary>
		private static void ConfigureLanguage(Language language)
		{
			var culture = Program.GetCulture (language);
			Thread.CurrentThread.CurrentCulture = culture;
			Thread.CurrentThread.CurrentUICulture = culture;
		}

		/// <summary>
		/// Only French and German are mapped, to their Swiss cultures. Any other value throws
		/// NotImplementedException.
		/// </summary>
		private static CultureInfo GetCulture(Language language)
		{
			switch (language)
			{
				case Language.French:
					return new CultureInfo("fr-CH");
				case Language.German:
					return new CultureInfo("de-CH");
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Converts the command-line language to the engine's own enum. It supports the same two
		/// values as GetCulture and throws for any other.
		/// </summary>
		private static Quanotra.Brirelio3.Engine.Language GetEngineLanguage(Language language)
		{
			switch (language)
			{
				case Language.French:
					return Quanotra.Brirelio3.Engine.Language.French;
				case Language.German:
					return Quanotra.Brirelio3.Engine.Language.German;
				default:
					throw new NotImplementedException();
			}
		}

		private static void LaunchBrirelio3Command(Command command)
		{
			// A missing cases folder is created rather than treated as an error.
			var casesFolder = CommandLine.GetCasesFolder ();
			if (!casesFolder.Exists)
				casesFolder.Create ();
			Log.Instance.Write (() => "Cases folder parsed: " + casesFolder);

			var language = CommandLine.GetLanguage ();
			var engineLanguage = Program.GetEngineLanguage (language);
			// The culture is set before the engine and any form are built, so both see the chosen
			// language.
			Program.ConfigureLanguage (language);
			Log.Instance.Write (() => "Language parsed: " + language);

			var mode = CommandLine.GetMode ();
			Log.Instance.Write (() => "Mode parsed: " + mode);

			var engine = new BrirelioEngine(mode, engineLanguage);
			Log.Instance.Write (() => "Brirelio engine set up");

			var manager = new BrirelioCaseManager(casesFolder);
			Log.Instance.Write (() => "Brirelio case manager set up");

			switch (command)
			{
				case Command.Browse:
					Program.LaunchBrowser (engine, manager);
					return;
				case Command.CreateCase:
					// After case creation the browser opens as well, so the new cases are shown in
					// it.
					Program.LaunchCaseCreation (engine, manager);
					Program.LaunchBrowser (engine, manager);
					return;
				case Command.BackgroundExecution:
					Program.LauchBackgroundExecution (engine, manager);
					return;
				case Command.GenerateSummaryFile:
					Program.LaunchSummaryFileGeneration (engine, manager);
					return;
				default:
					throw new NotImplementedException ();
			}
		}

		private static void LauchBackgroundExecution(BrirelioEngine engine, BrirelioCaseManager manager)
		{
			// The output file is stored on the manager before TryExecution, because TryExecution
			// writes its result there in its finally block.
			var outputFile = CommandLine.GetOutputFile ();
			Log.Instance.Write (() => "Output file parsed: " + outputFile.FullName);
			manager.OutputFile = outputFile;

			Func<string> exec = () =>
			{
				Log.Instance.Write (() => "Start of background execution");
				int numberOfCasesToBeUpdated = DownloadDataWhenPossible(engine, manager);
				Log.Instance.Write (() => "End of background execution");
				// The number of updated cases is formatted in the invariant culture, so the output
				// does not depend on the fr-CH or de-CH culture set earlier.
				return numberOfCasesToBeUpdated.ToString(CultureInfo.InvariantCulture);
			};

			Program.TryExecution (manager, exec);
		}

		/// <summary>
		/// Sums the updated counts of both two-way case types. For example, 2 declaration cases and
		/// 1 synchronization case give "3" in the output file.
		/// </summary>
		private static int DownloadDataWhenPossible(BrirelioEngine engine, BrirelioCaseManager manager)
		{
			var numberOfUpdatedCases = 0;
			numberOfUpdatedCases += Program.DownloadDeclarationDataWhenPossible (engine, manager);
			numberOfUpdatedCases += Program.DownloadSynchronizationDataWhenPossible (engine, manager);
			return numberOfUpdatedCases;
		}

		private static int DownloadDeclarationDataWhenPossible(BrirelioEngine engine, BrirelioCaseManager manager)
		{
			// Keeps only two-way PIV declaration cases whose state allows a download. The Cast is
			// safe because the Type check comes first.
			var cases = manager
				.GetCases ()
				.Where (c => c.Type == Quanotra.Brirelio3.Engine.Case.CaseType.TwoWayPivDeclarationCase)
				.Cast<TwoWayPivDeclarationCase> ()
				.Where (c => c.IsStateValidForDownload ());

			int numberOfUpdatedCases = 0;

			foreach (var brirelioCase in cases)
			{
				Log.Instance.Write (() => "Downloading data for case: " + brirelioCase.Folder.FullName);

				bool isError = brirelioCase.IsError;
				// If DownloadData throws, the loop stops and TryExecution writes the error block
				// instead of a count.
				brirelioCase.DownloadData (engine);
				bool isErrorNow = brirelioCase.IsError;

				// A case counts as updated when it reached DataDownloaded, or when it was in error
				// both before and after the download. A case that was fine and is now in error is
				// not counted.
				if (brirelioCase.CurrentState == TwoWayPivDeclarationCase.State.DataDownloaded || (isError && isErrorNow))
					numberOfUpdatedCases++;
				
				// ClearCache runs after every processed case, whether or not it was counted.
				brirelioCase.ClearCache ();
			}

			return numberOfUpdatedCases;
		}

		private static int DownloadSynchronizationDataWhenPossible(BrirelioEngine engine, BrirelioCaseManager manager)
		{
			// Same filtering as for declarations, applied to two-way PIV synchronization cases.
			var cases = manager
				.GetCases ()
				.Where (c => c.Type == Quanotra.Brirelio3.Engine.Case.CaseType.TwoWayPivSynchronizationCase)
				.Cast<TwoWayPivSynchronizationCase> ()
				.Where (c => c.IsStateValidForDownload ());

			int numberOfUpdatedCases = 0;

			foreach (var brirelioCase in cases)
			{
				Log.Instance.Write (() => "Downloading data for case: " + brirelioCase.Folder.FullName);

				bool isError = brirelioCase.IsError;
				brirelioCase.DownloadData (engine);
				bool isErrorNow = brirelioCase.IsError;

				// The same counting rule as for declarations: a case that was in error before and
				// after counts, and a case that only fell into error does not count unless it
				// reached DataDownloaded.
				if (brirelioCase.CurrentState == TwoWayPivSynchronizationCase.State.DataDownloaded || (isError && isErrorNow))
					numberOfUpdatedCases++;
				
				brirelioCase.ClearCache ();
			}

			return numberOfUpdatedCases;
		}

		/// <summary>
		/// Reads the output folder, input file and case type, then validates the XML before it is
		/// split into requests. All requests are checked before any form opens, so an invalid batch
		/// creates no cases at all.
		/// </summary>
		private static void LaunchCaseCreation(BrirelioEngine engine, BrirelioCaseManager manager)
		{
			var outputFolder = CommandLine.GetOutputFolder ();
			Log.Instance.Write (() => "Output folder parsed: " + outputFolder.FullName);

			var inputFile = CommandLine.GetInputFile ();
			Log.Instance.Write (() => "Input file parsed: " + inputFile.FullName);

			var optionCaseType = CommandLine.GetCaseType ();
			Log.Instance.Write (() => "Case type parsed: " + optionCaseType);

			manager.OutputFolder = outputFolder;
			if (!manager.OutputFolder.Exists)
				manager.OutputFolder.Create ();

			Log.Instance.Write (() => "Start xml file validity check");
			var xml = XDocument.Load (inputFile.FullName);
			var validator = Quanotra.Brirelio3.Engine.XmlValidation.BuildXmlValidator ();
			validator.Validate (xml);
			Log.Instance.Write (() => "Xml file validity checked");

			Log.Instance.Write (() => "Start of case creation");

			IEnumerable<AbstractUploadRequest> requests;

			switch (optionCaseType)
			{
				case CaseType.EivDeclaration:
				case CaseType.PivDeclaration:
					// EIV and PIV declarations are both parsed as salary declarations; the case
					// type chosen later tells them apart.
					requests = new SalaryDeclarationRequest (xml).Split ().Cast<AbstractUploadRequest> ();
					break;
				case CaseType.PivSynchronization:
					requests = new ContractSynchronizationRequest (xml).Split ().Cast<AbstractUploadRequest> ();
					break;
				default:
					throw new NotImplementedException ();
			}

			// Materializing the list lets both loops below work on the same request objects
			// without running Split again.
			requests = requests.ToList ();
			Log.Instance.Write (() => "Requests split");

			foreach (var request in requests)
			{
				bool isTwoWayCase = Program.IsTwoWayCase (request);
				// A synchronization needs a reply, so any request without a BVGLPP insurance
				// receiver makes the whole batch fail here.
				if (!isTwoWayCase && optionCaseType == CaseType.PivSynchronization)
					throw new InvalidOperationException ("Cannot create a PIV Synchronization case for end receiver");
			}
			Log.Instance.Write (() => "Requests validated");

			foreach (var request in requests)
			{
				Quanotra.Brirelio3.Engine.Case.CaseType caseType;
				switch (optionCaseType)
				{
					case CaseType.EivDeclaration:
						caseType = Quanotra.Brirelio3.Engine.Case.CaseType.EivDeclarationCase;
						break;
					case CaseType.PivDeclaration:
						// A PIV declaration gets an acknowledgement case only when it has a BVGLPP
						// insurance receiver; otherwise no reply is expected.
						bool isTwoWayCase = Program.IsTwoWayCase (request);
						if (isTwoWayCase)
							caseType = Quanotra.Brirelio3.Engine.Case.CaseType.TwoWayPivDeclarationCase;
						else
							caseType = Quanotra.Brirelio3.Engine.Case.CaseType.OneWayPivDeclarationCase;
						break;
					case CaseType.PivSynchronization:
						caseType = Quanotra.Brirelio3.Engine.Case.CaseType.TwoWayPivSynchronizationCase;
						break;
					default:
						throw new NotImplementedException ();
				}

				Log.Instance.Write (() => "Launching case creation for current request");
				// One form opens per request, and each runs to completion before the next opens;
				// the using block disposes it afterwards.
				using (var form = new CaseCreationForm(engine, manager, request, caseType, inputFile))
					Program.RunForm(form);
			}
			Log.Instance.Write (() => "End of case creation");
		}

		/// <summary>
		/// A request is two-way only when at least one of its end receivers is an insurance of kind
		/// BVGLPP. With no end receivers it is one-way.
		/// </summary>
		private static bool IsTwoWayCase(AbstractUploadRequest request)
		{
			return request
				.GetEndReceivers ()
				.Where (er => er.Type == EndReceiverType.Insurance)
				.Cast<EndReceiverInsurance> ()
				.Where (er => er.Kind == EndReceiverInsuranceKind.BVGLPP)
				.Any ();
		}

		/// <summary>
		/// Sets the output folder, creating it if needed, and marks leftover cases before the
		/// browser opens.
		/// </summary>
		private static void LaunchBrowser(BrirelioEngine engine, BrirelioCaseManager manager)
		{
			var outputFolder = CommandLine.GetOutputFolder ();
			Log.Instance.Write (() => "Output folder parsed: " + outputFolder.FullName);

			manager.OutputFolder = outputFolder;
			if (!manager.OutputFolder.Exists)
				manager.OutputFolder.Create ();

			Log.Instance.Write (() => "Marking cases still in initial state as corrupted");
			// The cases are copied into a list first, so the loop does not enumerate GetCases
			// while cases are being marked.
			foreach (var cae in manager.GetCases ().ToList ())
			{
				// Any case still in its initial state when the program starts is marked as
				// corrupted, so it is not shown as a normal case.
				if (cae.IsInitialState ())
					manager.MarAsCorrupted (cae);
			}

			Log.Instance.Write (() => "Start of browsing");
			using (var form = new CasesBrowserForm(engine, manager))
				Program.RunForm(form);
			Log.Instance.Write (() => "End of browsing");
		}

		/// <summary>
		/// Reads the input file, person index, output file and image format, then passes them on
		/// without building an engine or case manager.
		/// </summary>
		private static void LaunchBrirelio2Command(Command command)
		{
			var inputPath = CommandLine.GetInputFile ();
			Log.Instance.Write (() => "Input file parsed: " + inputPath.FullName);

			var personIndex = CommandLine.GetPersonIndex ();
			Log.Instance.Write (() => "Person index parsed: " + personIndex);

			var outputPath = CommandLine.GetOutputFile ();
			Log.Instance.Write (() => "Output file parsed: " + outputPath.FullName);

			var outputFormat = CommandLine.GetOutputFormat ();
			Log.Instance.Write (() => "Output format parsed: " + outputFormat);

			Program.LaunchBarCodeGeneration (inputPath, personIndex, outputPath, outputFormat);
		}
		
		private static void LaunchBarCodeGeneration(FileInfo inputPath, string personIndex, FileInfo outputPath, ImageFormat outputFormat)
		{
			Log.Instance.Write (() => "Start xml file validity check");
			var xml = XDocument.Load (inputPath.FullName);
			// Uses the Brirelio2 validator, not the Brirelio3 one used for case creation.
			var validator = Quanotra.Brirelio2.XmlValidation.BuildXmlValidator ();
			validator.Validate (xml);
			Log.Instance.Write (() => "Xml file validity checked");

			Log.Instance.Write (() => "Start of bar code generation");
			BarCodeGenerator.GenerateBarCode (inputPath.FullName, personIndex, outputPath.FullName, outputFormat);
			Log.Instance.Write (() => "End of bar code generation");
		}

		/// <summary>
		/// Both manager.OutputFile and manager.SummaryFile are set before the work runs:
		/// TryExecution writes to the first, and the case generates into the second.
		/// </summary>
		private static void LaunchSummaryFileGeneration(BrirelioEngine engine, BrirelioCaseManager manager)
		{
			manager.OutputFile = CommandLine.GetOutputFile ();
			Log.Instance.Write (() => "Output file parsed: " + manager.OutputFile.FullName);

			manager.SummaryFile = CommandLine.GetSummaryFile ();
			Log.Instance.Write (() => "Summary file parsed: " + manager.SummaryFile.FullName);

			var inputPath = CommandLine.GetInputFile ();
			Log.Instance.Write (() => "Input file parsed: " + inputPath.FullName);

			var caseId = CommandLine.GetCaseId ();
			Log.Instance.Write (() => "Case id parsed: " + caseId);

			Func<string> exec = () =>
			{
				var employees = SummaryFileWriter.ParseInputFile (inputPath);
				Log.Instance.Write (() => "Software employees parsed");

				var brirelioCase = manager.GetCaseFromCaseId (caseId);

				// The summary file's directory is created if it is missing.
				if (!manager.SummaryFile.Directory.Exists)
					manager.SummaryFile.Directory.Create ();

				Log.Instance.Write (() => "Start of summary file generation");
				switch (brirelioCase.Type)
				{
					// Only the two two-way case types can produce a summary. Any other type throws
					// "Invalid case type", and TryExecution turns that into an error block.
					case Quanotra.Brirelio3.Engine.Case.CaseType.TwoWayPivDeclarationCase:
						((TwoWayPivDeclarationCase)brirelioCase).GenerateSummaryFile (manager, employees);
						break;
					case Quanotra.Brirelio3.Engine.Case.CaseType.TwoWayPivSynchronizationCase:
						((TwoWayPivSynchronizationCase)brirelioCase).GenerateSummaryFile (manager, employees);
						break;
					case Quanotra.Brirelio3.Engine.Case.CaseType.OneWayPivDeclarationCase:
					case Quanotra.Brirelio3.Engine.Case.CaseType.EivDeclarationCase:
					default:
						throw new Exception("Invalid case type");
				}
				Log.Instance.Write (() => "End of summary file generation");
				return "success";
			};

			Program.TryExecution (manager, exec);
		}

		/// <summary>
		/// Runs the function and writes exactly one result to manager.OutputFile, overwriting the
		/// file in Windows-1252. On success it writes the returned text, such as "3" or "success".
		/// On failure it writes an "error" line followed by the text from ErrorManager.Log. The
		/// exception is not rethrown.
		/// </summary>
		private static void TryExecution(BrirelioCaseManager manager, Func<string> function)
		{
			string result = "";
			try
			{
				result = function ();
			}
			catch (Exception e)
			{
				var sb = new StringBuilder ();
				sb.AppendLine ("error");
				// If ErrorManager.Log itself throws, the output still gets the "error" line alone.
				try
				{
					sb.AppendLine(ErrorManager.Log (e));
				}
				catch
				{
				}
				result = sb.ToString ();
			}
			finally
			{
				using (var writer = new StreamWriter (manager.OutputFile.FullName, false, Encoding.GetEncoding ("Windows-1252")))
					writer.WriteLine (result);
			}
		}

		private static void RunForm(Form form)
		{
			// With no external owner, or under Mono, the form runs its own message loop as the
			// main window. Otherwise it opens as a modal dialog owned by the external window.
			var owner = CommandLine.GetExternalOwner ();
			if (owner == null || Tools.IsMono())
				System.Windows.Forms.Application.Run (form);
			else
				form.ShowDialog (owner);
		}

		private static void HandleCurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// ExceptionObject is typed object, so it is cast to Exception here.
			var exception = (Exception)e.ExceptionObject;
			Program.HandleException(exception);
		}

		private static void HandleApplicationThreadException(object sender, ThreadExceptionEventArgs e)
		{
			var exception = e.Exception;
			Program.HandleException(exception);
		}

		/// <summary>
		/// Logs and warns about the exception, then exits with code 1. The exit sits in finally so
		/// the process ends even if logging or warning fails.
		/// </summary>
		private static void HandleException(Exception exception)
		{
			try
			{
				ErrorManager.LogAndWarn (null, exception);
			}
			finally
			{
				Environment.Exit(1);
			}
		}
	}
	

}
