/*
 * Parses the command line, optionally enables a log, installs global exception handlers, and then
 * runs one of two families of commands. The first family generates a barcode from a payroll XML
 * file validated against V4. The second runs case commands (browse, create case, background
 * download, summary file) through a case manager over a cases folder. One cancellation token
 * source is shared by every stage: a fatal error or an offline connectivity result cancels it and
 * closes the current form, and each stage checks it before going on. Background and summary
 * commands always write either their result or an "error" block to an output file.
 */
using Quanotra.Diagnostics;
using Quanotra.Brirelio.Engine;
using Quanotra.Brirelio.Engine.Case;
using Quanotra.Brirelio.Engine.Data;
using Quanotra.Brirelio.Gui;
using Quanotra.Brirelio.Gui.Forms;
using Quanotra.Brirelio.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Quanotra.Brirelio2;
using UploadRequest = Quanotra.Brirelio.Model.UploadRequest;

namespace Quanotra.Brirelio.Program
{
	public class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			// The constructor only wraps the arguments and creates the cancellation source;
			// logging, handler setup and dispatch all happen in Run.
			new Program(args).Run();
		}

		public Program(string[] args)
		{
			// Each Get... accessor used later on commandLine reads one option from these
			// arguments.
			this.commandLine = new CommandLine(args);
			// Cancel sets this from the exception handlers, and ThrowIfCancellationRequested
			// checks it on the main thread between steps.
			this.mainThreadCancellationTokenSource = new CancellationTokenSource();
		}

		public void Run()
		{
			// Stays null when no log file option is given, and is disposed in finally only when it
			// was set.
			IDisposable logSession = null;

			try
			{
				var logFile = this.commandLine.GetLogFile();
				if (logFile != null)
				{
					logSession = Log.Enable(logFile.FullName);
				}

				Log.Instance.WriteHeader(() => "Start of program");
				Log.Instance.Write(() => "Command line arguments: " + this.commandLine);
				Log.Instance.Write(() => "Working directory: " + Directory.GetCurrentDirectory());
				// Both handlers funnel into HandleException, so UI-thread exceptions and
				// exceptions from other threads end the same way.
				Application.ThreadException += this.HandleApplicationThreadException;
				// CatchException routes exceptions from the WinForms message loop to
				// ThreadException; this call must come before any window is created, or WinForms
				// throws.
				Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
				AppDomain.CurrentDomain.UnhandledException += this.HandleCurrentDomainUnhandledException;
				Log.Instance.Write(() => "Global exception catcher set up");

				this.RunHelper();
			}
			catch (OperationCanceledException e)
			{
				// This is the normal path after HandleException or an offline connectivity check
				// has cancelled the token, so the exception is logged and not rethrown.
				Log.Instance.Write(() => "Application canceled:\n" + ErrorManager.GetLogMessage(DateTime.Now, e));

				// The event exists only if a fatal error caused the cancellation; waiting here
				// keeps the main thread from finishing until the error dialog has been
				// acknowledged.
				if (this.waitErrorAknowledged != null)
				{
					this.waitErrorAknowledged.WaitOne();
				}
			}
			catch (Exception e)
			{
				// Any other exception is logged and rethrown, so the process still fails with it
				// after the finally block writes the end header.
				Log.Instance.Write(() => "Uncaught exception:\n" + ErrorManager.GetLogMessage(DateTime.Now, e));
				throw;
			}
			finally
			{
				Log.Instance.WriteHeader(() => "End of program");
				if (logSession != null)
				{
					logSession.Dispose();
				}
			}
		}

		/// <summary>
		/// May be null, either under Mono or when no owner comes from the command line; RunForm and
		/// the error dialogs use it as the parent window.
		/// </summary>
		private ExternalOwner OwnerWindow
		{
			get
			{
				// Ownership on Winforms dialogs does not work on mono
				return Quanotra.Runtime.IsMono() ? null : this.commandLine.GetExternalOwner();
			}
		}

		private void RunHelper()
		{
			// Visual styles and text rendering must be set before the first form is created, so
			// both are set here, before any command runs.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Log.Instance.Write(() => "Winforms configuration set up");

			var command = this.commandLine.GetCommand();
			Log.Instance.Write(() => "Command parsed: " + command);

			// Barcode commands are checked first; a command in neither list ends in a bare
			// Exception, which Run logs and rethrows.
			if (this.IsBrirelio2Command(command))
			{
				this.LaunchBrirelio2Command(command);
			}
			else if (this.IsBrirelioCommand(command))
			{
				this.LaunchBrirelioCommand(command);
			}
			else
			{
				throw new Exception();
			}
		}

		private void ConfigureLanguage(Language language)
		{
			// Both formatting and UI culture are set on the current (main) thread only; forms and
			// messages shown later on this thread follow it.
			CultureInfo culture = this.GetCulture(language);

			System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
		}
		
		private CultureInfo GetCulture(Language language)
		{
			// Only French and German map to cultures, fr-CH and de-CH; any other Language value
			// throws NotImplementedException before the engine is built.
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

		private void HandleCurrentDomainUnhandledException(Object sender, UnhandledExceptionEventArgs e)
		{
			// Receives exceptions no other code caught on any thread; the object is cast to
			// Exception and handled like a UI-thread exception.
			this.HandleException((Exception)e.ExceptionObject);
		}

		private void HandleApplicationThreadException(Object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			this.HandleException(e.Exception);
		}

		private void HandleException(Exception exception)
		{
			if (exception is SalaryDeclarationException)
			{
				// This is an error in xml, not an error in software
				ErrorManager.LogAndWarn(this.OwnerWindow, exception);
			}
			else if (Interlocked.CompareExchange(ref this.exiting, 1, 0) == 0)
			{
				// Only the first caller to switch exiting from 0 to 1 gets here; it cancels, shows
				// the error, and in finally releases any waiters and exits with code 1 even if the
				// dialog throws.
				try
				{
					// The event is created before Cancel, so when the main thread catches the
					// cancellation in Run it finds the event and blocks until Set.
					this.waitErrorAknowledged = new ManualResetEvent(false);
					this.Cancel();
					ErrorManager.LogAndWarn(this.OwnerWindow, exception);
				}
				finally
				{
					this.waitErrorAknowledged.Set();
					Environment.Exit(1);
				}
			}
			else
			{
				// Later fatal errors do not show a second dialog; their threads block until the
				// first error has been acknowledged and Environment.Exit ends the process.
				this.waitErrorAknowledged.WaitOne();
			}
		}

		private void Cancel()
		{
			// The token is cancelled before the form closes, so when the form's loop returns in
			// RunForm, the following cancellation check throws.
			this.mainThreadCancellationTokenSource.Cancel();
			this.CloseMainForm();
		}

		private void CloseMainForm()
		{
			// Exchange takes the form out of the field, so concurrent calls close it at most once.
			var form = Interlocked.Exchange(ref this.mainForm, null);
			if (form != null)
			{
				// Close has to run on the form's UI thread; a call from another thread is
				// marshalled through Invoke.
				if (form.InvokeRequired)
				{
					form.Invoke(() => form.Close());
				}
				else
				{
					form.Close();
				}
			}
		}

		/// <summary>
		/// Barcode generation needs no cases folder or engine; it validates against V4 only.
		/// </summary>
		private bool IsBrirelio2Command(Command command)
		{
			return command == Command.GenerateBarCode;
		}

		private void LaunchBrirelio2Command(Command command)
		{
			// The person index stays a string and is passed through to the generator unchanged.
			System.IO.FileInfo inputPath = this.commandLine.GetInputFile();
			Log.Instance.Write(() => "Input file parsed: " + inputPath.FullName);

			var personIndex = this.commandLine.GetPersonIndex();
			Log.Instance.Write(() => "Person index parsed: " + personIndex);

			FileInfo outputPath = this.commandLine.GetOutputFile();
			Log.Instance.Write(() => "Output file parsed: " + outputPath.FullName);

			ImageFormat outputFormat = this.commandLine.GetOutputFormat();
			Log.Instance.Write(() => "Output format parsed: " + outputFormat);

			this.LaunchBarCodeGeneration(inputPath, personIndex, outputPath, outputFormat);
		}

		private void LaunchBarCodeGeneration(FileInfo inputPath, string personIndex, FileInfo outputPath, ImageFormat outputFormat)
		{
			Log.Instance.Write(() => "Start xml file validity check");

			// Cancellation is checked before loading and again before generating, so a cancel
			// between the two steps stops the work.
			this.ThrowIfCancellationRequested();

			XDocument xDocument = XDocument.Load(inputPath.FullName);
			BrirelioSchemaExtensions.Validate(xDocument, BrirelioVersion.V4);

			Log.Instance.Write(() => "Xml file validity checked");
			
			Log.Instance.Write(() => "Start of bar code generation");

			this.ThrowIfCancellationRequested();

			BarCodeGenerator.GenerateBarCode(inputPath.FullName, personIndex, outputPath.FullName, outputFormat);

			Log.Instance.Write(() => "End of bar code generation");
		}

		private bool IsBrirelioCommand(Command command)
		{
			return command == Command.BackgroundExecution
				|| command == Command.Browse
				|| command == Command.CreateCase
				|| command == Command.GenerateSummaryFile;
		}

		private void LaunchBrirelioCommand(Command command)
		{
			BrirelioEngineFactory engineFactory;

			this.ThrowIfCancellationRequested();

			// The cases folder is created when missing, before the engine factory and the case
			// manager use it.
			var casesFolder = this.commandLine.GetCasesFolder();

			if (!casesFolder.Exists)
			{
				casesFolder.Create();
			}

			Log.Instance.Write(() => "Cases folder parsed: " + casesFolder);

			// The culture is set before the factory is built, so every later form and message on
			// this thread uses fr-CH or de-CH.
			var language = this.commandLine.GetLanguage();
			this.ConfigureLanguage(language);
			Log.Instance.Write(() => "Language parsed: " + language);

			var mode = this.commandLine.GetMode();
			Log.Instance.Write(() => "Mode parsed: " + mode);

			engineFactory = new BrirelioEngineFactory(mode, language);
			Log.Instance.Write(() => "Brirelio engine factory set up");

			// The manager is disposed when the chosen command ends, including after a cancellation
			// or an error.
			using (BrirelioCaseManager manager = new BrirelioCaseManager(engineFactory, casesFolder))
			{
				Log.Instance.Write(() => "Brirelio case manager set up");

				switch (command)
				{
					case Command.Browse:
						this.LaunchBrowser(manager);
						break;

					case Command.CreateCase:
						// CreateCase first runs the creation forms and then opens the browser on
						// the same manager.
						this.LaunchCaseCreation(manager);
						this.LaunchBrowser(manager);
						break;

					case Command.BackgroundExecution:
						this.LauchBackgroundExecution(manager);
						break;

					case Command.GenerateSummaryFile:
						this.LaunchSummaryFileGeneration(manager);
						break;

					default:
						throw new NotImplementedException();
				}
			}
		}

		private void CheckConnectivity(BrirelioCaseManager manager)
		{
			// The nullable field caches the first result, so later calls in the same run skip the
			// check; an offline result cancels the token, and the next cancellation check ends the
			// run.
			if (this.connectivityStatus == null)
			{
				Log.Instance.Write(() => "Starting connectivity check");
				this.connectivityStatus = ConnectivityChecker.Execute(this.OwnerWindow, manager);
				Log.Instance.Write(() => $"End of connectivity check -> {this.connectivityStatus}");

				if (!this.Online)
				{
					this.Cancel();
				}
			}
		}

		private void LaunchBrowser(BrirelioCaseManager manager)
		{
			// The output folder is stored on the manager and created if missing before any case is
			// scanned.
			var optionOutputFolder = this.commandLine.GetOutputFolder();
			Log.Instance.Write(() => "Output folder parsed: " + optionOutputFolder.FullName);
			manager.OutputFolder = optionOutputFolder;

			if (!manager.OutputFolder.Exists)
			{
				manager.OutputFolder.Create();
			}

			Log.Instance.Write(() => "Marking cases still in initial state as corrupted");
			// ToArray takes a fixed snapshot to mark over, and GetCases is called again afterwards
			// for the current set.
			var cases = manager.GetCases().ToArray();
			for (int i = 0; i < cases.Length; i++)
			{
				AbstractCase c = cases[i];
				// A case that is still in its initial state when browsing starts is marked as
				// corrupted.
				if (c.IsInitialState())
				{
					manager.MarkAsCorrupted(c);
				}
			}

			// Connectivity is checked only when at least one case exists and the manager uses an
			// online connection; with no cases the browser opens with no check.
			if (manager.GetCases().Any())
			{
				if (manager.UseOnlineConnection())
				{
					this.CheckConnectivity(manager);
				}

				this.ThrowIfCancellationRequested();
			}

			Log.Instance.Write(() => "Start of browsing");

			using (CasesBrowserForm form = new CasesBrowserForm(manager))
			{
				this.RunForm(form);
			}

			Log.Instance.Write(() => "End of browsing");
		}

		private void LaunchCaseCreation(BrirelioCaseManager manager)
		{
			var optionOutputFolder = this.commandLine.GetOutputFolder();
			Log.Instance.Write(() => "Output folder parsed: " + optionOutputFolder.FullName);

			var optionInputFile = this.commandLine.GetInputFile();
			Log.Instance.Write(() => "Input file parsed: " + optionInputFile.FullName);

			var optionCaseType = this.commandLine.GetCaseType();
			Log.Instance.Write(() => "Case type parsed: " + optionCaseType);

			// EIV declarations skip the connectivity check; PIV declaration and synchronization
			// requests require it.
			if (optionCaseType != CaseType.EivDeclaration)
			{
				this.CheckConnectivity(manager);
			}

			this.ThrowIfCancellationRequested();

			// The output folder is assigned and created only after the connectivity check has
			// passed.
			manager.OutputFolder = optionOutputFolder;

			if (!manager.OutputFolder.Exists)
			{
				manager.OutputFolder.Create();
			}

			Log.Instance.Write(() => "Start xml file validity check");

			this.ThrowIfCancellationRequested();

			// The engine is chosen from the version in the root element's namespace, and that same
			// engine validates the document and supplies the version used for splitting.
			var xDocument = XDocument.Load(optionInputFile.FullName);
			var engine = manager.EngineFactory.CreateEngine(XmlNamespaces.Version(xDocument.Root));
			engine.Validate(xDocument);

			Log.Instance.Write(() => "Xml file validity checked");

			this.ThrowIfCancellationRequested();

			Log.Instance.Write(() => "Start of case creation");

			// ToList runs the whole lazy iterator before the first form opens, so an invalid PIV
			// synchronization request fails before any case is created.
			var creationRequests = this.GetValidCreationRequests(engine.Version, optionCaseType, xDocument).ToList();

			foreach (var request in creationRequests)
			{
				Log.Instance.Write(() => "Launching case creation for current request");
				// Each request gets its own creation form, and the forms are shown one after
				// another.
				using (CaseCreationForm form = new CaseCreationForm(manager, request.Item1, request.Item2, optionInputFile))
				{
					this.RunForm(form);
				}
			}

			Log.Instance.Write(() => "End of case creation");
		}
		
		private IEnumerable<Tuple<UploadRequest, Engine.Case.CaseType>> GetValidCreationRequests(BrirelioVersion version, CaseType optionCaseType, XDocument xDocument)
		{
			var requests = this.CreateAndSplitDocumentIntoRequests(version, optionCaseType, xDocument);

			Log.Instance.Write(() => "Requests split");

			foreach (var request in requests)
			{
				this.ThrowIfCancellationRequested();

				// A request is two-way when any of its addressees is two-way, as decided by
				// IsTwoWayCase.
				bool twoWayCaseReceiver = this.IsTwoWayCase(request);

				// PIV synchronization needs a two-way receiver, so one request with only end
				// receivers aborts the whole list.
				if (!twoWayCaseReceiver && optionCaseType == CaseType.PivSynchronization)
				{
					throw new InvalidOperationException("Cannot create a PIV Synchronization case for end receiver");
				}

				this.ThrowIfCancellationRequested();

				// EIV maps to EivDeclarationCase; PIV declaration maps to the two-way or one-way
				// case by receiver; PIV synchronization maps to TwoWayPivSynchronizationCase.
				switch (optionCaseType)
				{
					case CaseType.EivDeclaration:
						yield return Tuple.Create(request, Engine.Case.CaseType.EivDeclarationCase);
						break;

					case CaseType.PivDeclaration:
						if (twoWayCaseReceiver)
						{
							yield return Tuple.Create(request, Engine.Case.CaseType.TwoWayPivDeclarationCase);
						}
						else
						{
							yield return Tuple.Create(request, Engine.Case.CaseType.OneWayPivDeclarationCase);
						}

						break;

					case CaseType.PivSynchronization:
						yield return Tuple.Create(request, Engine.Case.CaseType.TwoWayPivSynchronizationCase);
						break;

					default:
						throw new NotImplementedException();
				}
			}
		}

		private IEnumerable<UploadRequest> CreateAndSplitDocumentIntoRequests(BrirelioVersion version, CaseType caseType, XDocument xDocument)
		{
			// EIV and PIV declarations split the same way; only synchronization uses the contract
			// request classes.
			switch (caseType)
			{
				case CaseType.EivDeclaration:
					return SplitDeclaration(version, xDocument);

				case CaseType.PivDeclaration:
					return SplitDeclaration(version, xDocument);

				case CaseType.PivSynchronization:
					return Program.SplitSynchronization(version, xDocument);

				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Payroll files below V4 are split with the Sync request classes and newer ones
		/// with DeclareSalary; each part becomes one upload request.
		/// </summary>
		private static IEnumerable<UploadRequest> SplitDeclaration(BrirelioVersion version, XDocument xDocument)
		{
			if (version < BrirelioVersion.V4)
			{
				return new DeclareSalarySync(xDocument, null).Split().Cast<UploadRequest>();
			}
			else
			{
				return new DeclareSalary(xDocument, null).Split().Cast<UploadRequest>();
			}
		}

		private static IEnumerable<UploadRequest> SplitSynchronization(BrirelioVersion version, XDocument xDocument)
		{
			if (version < BrirelioVersion.V4)
			{
				return new SynchronizeContractSync(xDocument, null).Split().Cast<UploadRequest>();
			}
			else
			{
				return new SynchronizeContract(xDocument, null).Split().Cast<UploadRequest>();
			}
		}

		private void LauchBackgroundExecution(BrirelioCaseManager manager)
		{
			// The manager holds the output file, and TryExecution writes the result there.
			var outputFile = this.commandLine.GetOutputFile();
			Log.Instance.Write(() => "Output file parsed: " + outputFile.FullName);
			manager.OutputFile = outputFile;

			Func<String> function = () =>
			{
				Log.Instance.Write(() => "Start of background execution");
				var result = this.DownloadDataWhenPossible(manager);
				Log.Instance.Write(() => "End of background execution");
				// The count is written with the invariant culture, for example "3", so the file
				// does not depend on the fr-CH or de-CH culture set earlier.
				return result.ToString(CultureInfo.InvariantCulture);
			};

			this.TryExecution(manager, function);
		}

		private void LaunchSummaryFileGeneration(BrirelioCaseManager manager)
		{
			var outputFile = this.commandLine.GetOutputFile();
			manager.OutputFile = outputFile;
			Log.Instance.Write(() => "Output file parsed: " + manager.OutputFile.FullName);

			var summaryFile = this.commandLine.GetSummaryFile();
			manager.SummaryFile = summaryFile;
			Log.Instance.Write(() => "Summary file parsed: " + manager.SummaryFile.FullName);

			var inputPath = this.commandLine.GetInputFile();
			Log.Instance.Write(() => "Input file parsed: " + inputPath.FullName);

			var caseId = this.commandLine.GetCaseId();
			Log.Instance.Write(() => "Case id parsed: " + caseId);

			Func<string> function = () =>
			{
				var employees = SummaryFileWriter.ParseInputFile(inputPath);
				Log.Instance.Write(() => "Software employees parsed");

				// The case is looked up by the id from the command line; only two-way PIV
				// declaration and synchronization cases can produce a summary.
				var @case = manager[caseId];

				// The summary file's directory is created if missing before either case type
				// writes to it.
				if (!manager.SummaryFile.Directory.Exists)
				{
					manager.SummaryFile.Directory.Create();
				}

				Log.Instance.Write(() => "Start of summary file generation");

				switch (@case.Type)
				{
					case Engine.Case.CaseType.TwoWayPivDeclarationCase:
						((TwoWayPivDeclarationCase)@case).GenerateSummaryFile(manager, employees);
						break;

					case Engine.Case.CaseType.TwoWayPivSynchronizationCase:
						((TwoWayPivSynchronizationCase)@case).GenerateSummaryFile(manager, employees);
						break;

					default:
						// Other case types throw here, and TryExecution turns that into an error
						// result in the output file.
						throw new Exception("Invalid case type");
				}

				Log.Instance.Write(() => "End of summary file generation");
				
				// On this path the result file contains only the word "success".
				return "success";
			};

			this.TryExecution(manager, function);
		}

		private void TryExecution(BrirelioCaseManager manager, Func<string> function)
		{
			// Starts empty and is replaced by the function's result or an error block; finally
			// writes it in either case.
			var resultFileContent = "";

			try
			{
				resultFileContent = function();

			}
			catch (Exception e)
			{
				// The error result is a line "error" followed by the ErrorManager.Log text when
				// that logging call succeeds.
				var resultFileContentBuilder = new StringBuilder();
				resultFileContentBuilder.AppendLine("error");

				try
				{
					var exceptionLog = ErrorManager.Log(e);

					resultFileContentBuilder.AppendLine(exceptionLog);
				}
				// We don't really want to block the locator for some writing errors
				// This is why we swallow the exception
				catch
				{
				}

				resultFileContent = resultFileContentBuilder.ToString();
			}
			finally
			{
				// The output file is overwritten, not appended, in Windows-1252; an exception from
				// writing it leaves this method and reaches Run.
				using (StreamWriter writer = new StreamWriter(manager.OutputFile.FullName, false, Encoding.GetEncoding("Windows-1252")))
				{
					writer.WriteLine(resultFileContent);
				}
			}
		}

		private int DownloadDataWhenPossible(BrirelioCaseManager manager)
		{
			// The result is the sum of the counts from declaration cases and synchronization
			// cases.
			int count = 0;

			count += this.DownloadDeclarationDataWhenPossible(manager);
			count += this.DownloadSynchronizationDataWhenPossible(manager);

			return count;
		}

		private int DownloadDeclarationDataWhenPossible(BrirelioCaseManager manager)
		{
			// Only two-way PIV declaration cases whose state allows a download are processed.
			var casesToDownload = from c in manager.GetCases().Where(c => c.Type == Engine.Case.CaseType.TwoWayPivDeclarationCase).Cast<TwoWayPivDeclarationCase>()
							where c.IsStateValidForDownload()
							select c;

			int count = 0;

			foreach (var useCase in casesToDownload)
			{
				Log.Instance.Write(() => "Downloading data for case: " + useCase.Folder.FullName);

				// IsError is read before and after DownloadData, and the counting rule below
				// compares the two values.
				bool oldIsError = useCase.IsError;
				useCase.DownloadData();
				bool newIsError = useCase.IsError;

				// The case is counted when its state is EposServerConnectionError or when it was
				// in error both before and after; for example, before false and after true in
				// another state is not counted.
				if (!(useCase.CurrentState != CaseState.EposServerConnectionError && (!oldIsError || !newIsError)))
				{
					count++;
				}

				// The cache is cleared after every case, whether or not it was counted.
				useCase.ClearCache();
			}

			return count;
		}

		private int DownloadSynchronizationDataWhenPossible(BrirelioCaseManager manager)
		{
			// Same selection as the declaration pass, but for two-way PIV synchronization cases.
			var casesToDownload = from c in manager.GetCases().Where(c => c.Type == Engine.Case.CaseType.TwoWayPivSynchronizationCase).Cast<TwoWayPivSynchronizationCase>()
									  where c.IsStateValidForDownload()
									  select c;

			int count = 0;

			foreach (var useCase in casesToDownload)
			{
				Log.Instance.Write(() => "Downloading data for case: " + useCase.Folder.FullName);

				bool oldIsError = useCase.IsError;
				useCase.DownloadData();
				bool newIsError = useCase.IsError;

				// Same rule as the declaration pass: counted when the state is
				// EposServerConnectionError or the case was in error both before and after.
				if (!(useCase.CurrentState != CaseState.EposServerConnectionError && (!oldIsError || !newIsError)))
				{
					count++;
				}

				useCase.ClearCache();
			}

			return count;
		}

		private bool IsTwoWayCase(UploadRequest request)
		{
			// With no addressees, Any returns false, so such a request is treated as one-way.
			return request.Job.Addressees.Any(receiver => this.IsTwoWayCase(receiver));
		}

		private bool IsTwoWayCase(IReceiverReference receiver)
		{
			if (receiver.IsTwoWayCase)
			{
				// In final mode, a receiver of domain AhvAvs counts as one-way even when flagged
				// two-way; otherwise the flag decides.
				if (this.commandLine.IsFinal())
				{
					if (receiver.DomainId == DomainId.AhvAvs)
					{
						return false;
					}
				}

				return true;
			}
			else
			{
				return false;
			}
		}

		private void RunForm(Form form)
		{
			// A run already cancelled never shows the form.
			this.ThrowIfCancellationRequested();

			try
			{
				// The form is stored before it is shown, so CloseMainForm from a failing thread
				// can close it; finally clears the field again.
				this.mainForm = form;
				var owner = this.OwnerWindow;

				if (owner == null)
				{
					// Without an owner the form runs its own message loop; with an owner it is
					// shown as a dialog owned by that external window.
					Application.Run(form);
				}
				else
				{
					Extensions.ShowWin32OwnedDialog(form, owner);
				}

				// A form closed by Cancel returns here, and this check carries the cancellation up
				// to Run.
				this.ThrowIfCancellationRequested();
			}
			finally
			{
				this.mainForm = null;
			}
		}

		private void ThrowIfCancellationRequested()
		{
			this.mainThreadCancellationTokenSource.Token.ThrowIfCancellationRequested();
		}

		private bool IsCancellationRequested => this.mainThreadCancellationTokenSource.Token.IsCancellationRequested;

		/// <summary>
		/// True only after a check has run and returned Online; a null status compares unequal.
		/// </summary>
		private bool Online => this.connectivityStatus == ConnectivityStatus.Online && this.connectivityStatus.HasValue;

		private readonly CommandLine commandLine;
		/// <summary>
		/// Null means connectivity has not been checked yet in this run.
		/// </summary>
		private ConnectivityStatus? connectivityStatus;
		private CancellationTokenSource mainThreadCancellationTokenSource;
		/// <summary>
		/// Null until the first fatal error; that thread creates it and sets it once the error
		/// dialog returns.
		/// </summary>
		private ManualResetEvent waitErrorAknowledged;
		private Form mainForm;
		/// <summary>
		/// Is 0 until the first fatal error, which switches it to 1 with CompareExchange, so only
		/// one thread shows the dialog and exits.
		/// </summary>
		private int exiting;
	}
}
