/*
 * Runs one command with no main window. It parses switches into a shared dictionary and makes sure
 * certificates are installed, relaunching itself elevated when needed. It then runs completion,
 * the options dialog, or the first positional argument through Engine under a wait dialog kept on
 * a helper thread. Console output is captured in memory and can be saved to a file. Unhandled
 * exceptions write a crash log and exit with code 1.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using Quanotra.XGen.Commands;
using System.Linq;
using System.Globalization;
using System.Text;
using Quanotra.XGen.Properties;

namespace Quanotra.XGen
{
	internal static class SilentProgram
	{
		/// <summary>
		/// Handlers are attached before anything else so that setup failures are logged too.
		/// CatchException routes UI-thread exceptions to ThreadException, and the AppDomain handler
		/// covers all other threads.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			Application.ThreadException += new ThreadExceptionEventHandler (HandleApplicationThreadException);
			Application.SetUnhandledExceptionMode (UnhandledExceptionMode.CatchException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler (HandleCurrentDomainUnhandledException);

			Application.EnableVisualStyles ();
			Application.SetCompatibleTextRenderingDefault (false);

			// args keeps the positional arguments with the executable path at index 0, so args[1]
			// is the command and args[2] the optional output file.
			Engine.IsSilent = true;
			var args = SilentProgram.ParseOptions (Environment.GetCommandLineArgs ());

			// The generic dialog switch skips certificate setup. Because of the short-circuit ||,
			// the root authority is only tried after the first install succeeds.
			if (!SilentProgram.UseGenericDialog && (!Quanotra.Brirelio.Certificates.InstallCertificates () || !Quanotra.Brirelio.Certificates.InstallRootCertificationAuthority ()))
			{
				// An elevated child that still fails exits here with code 1 instead of relaunching
				// itself again.
				if (SilentProgram.ElevatedExecution)
				{
					// We've already tried to elevate; simply show an error.
					var errorForm = new CertificateInstallationErrorForm ();
					SilentProgram.Owner.ShowDialog (errorForm, SilentProgram.FindOwnerHandle ());
					Environment.Exit (1);
				}

				// Try to start the program again with elevated privileges.
				var executablePath = Application.ExecutablePath;
				var currentDirectory = Directory.GetCurrentDirectory ();
				// Relaunches through the shell with the runas verb so Windows asks for elevation.
				// The child gets only the install and elevated switches, so it installs, returns
				// at the InstallCertificates check and ends.
				var psi = new ProcessStartInfo ();

				psi.UseShellExecute = true;
				psi.WorkingDirectory = currentDirectory;
				psi.FileName = executablePath;
				psi.Arguments = "-install-certificates -elevated-execution";
				psi.Verb = "runas";
				var owner = SilentProgram.FindOwnerHandle ();
				psi.ErrorDialog = true;
				psi.ErrorDialogParentHandle = owner == null ? IntPtr.Zero : owner.Handle;

				try
				{
					// The parent waits for the child. A non-zero exit code only writes a debug
					// line and exceptions are swallowed, so the program continues either way.
					var p = Process.Start (psi);
					p.EnableRaisingEvents = true;
					p.WaitForExit ();
					if (p.ExitCode == 0)
					{
						// fall through to the main part of the program
					}
					else
					{
						Debug.WriteLine ("Failed to install certificates");
					}
				}
				catch
				{
					// ignore exceptions
				}
			}

			// With this switch the process stops before any command runs; returning from Main
			// gives exit code 0.
			if (SilentProgram.InstallCertificates)
			{
				// Certificates are installed by now, if we are here we can exit.
				return;
			}

			// From here both Console streams go to one in-memory writer, which is saved to args[2]
			// at the end.
			var str = new StringWriter ();
			Console.SetOut (str);
			Console.SetError (str);

			var result = 1;

			try
			{
				var options = new Dictionary<string, string> ();

				// a)  If an external source path is provided by a third-party program
				//     it should not be overridden by any local preference.
				if (SilentProgram.options.TryGetValue ("source", out var sourcePath))
				{
					// sourcePath stays in scope after this if and is reused by completion below.
					// It is null when -source is absent.
					Commands.BrirelioOption3Command.DefineSourcePath (sourcePath);
				}

				HtmlReport.DefaultCss = Quanotra.XGen.Properties.Resources.CSS;

				Engine.IsOffline = SilentProgram.IsOffline;
				// -lang=fr gives fr as $language$; otherwise the current culture's two-letter name
				// is used.
				options["$is-offline$"] = SilentProgram.IsOffline ? "true" : "false";
				options["$is-test-case$"] = SilentProgram.IsTestCase ? "true" : "false";
				options["$language$"] = SilentProgram.Culture.TwoLetterISOLanguageName;

				if (SilentProgram.ShowSubstitutionDialog)
				{
					// The break at the end of the loop body means the dialog is shown at most
					// once, for the first report's date, and not at all when there are no reports.
					var reports = new List<Brirelio.TransmissionReport> (Brirelio.TransmissionReport.LoadReports (BrirelioOption3Command.BrirelioLogPath, false));

					foreach (var report in reports)
					{
						var date = report.SendDate;

						var form = new BrirelioSubstForm (date, reports);
						var owner = SilentProgram.FindOwnerHandle ();

						if (SilentProgram.Owner.ShowDialog (form, owner) == DialogResult.OK)
						{
							// Only the substitution options pass the chosen report's request and
							// response ids on to Engine.
							if (form.UseSubstitution)
							{
								var predRequestId = form.ActiveReport.RequestId;
								var predResponseId = form.ActiveReport.ResponseId;

								options["$subst-pred-req-id$"] = predRequestId;
								options["$subst-pred-res-id$"] = predResponseId;
							}
						}
						else
						{
							// Cancel returns from Main directly, skipping the output file and the
							// explicit exit.
							result = 0;
							return;
						}

						break;
					}
				}

				// The loop runs once, unless the options dialog sets the completion switch and
				// continues, in which case the next pass runs completion.
				while (true)
				{
					if (SilentProgram.options.ContainsKey ("completion"))
					{
						// If there are saved reports, the first one with HTML is shown. If there
						// are none, the .htm file next to the source is opened. If neither
						// happens, an error box appears. The result is 0 in every case.
						var reports = new List<Brirelio.TransmissionReport> (Brirelio.TransmissionReport.LoadReports (BrirelioOption3Command.BrirelioLogPath, false));
						var completionExecuted = false;

						if (reports.Count > 0)
						{
							var report = reports.Where (x => !string.IsNullOrEmpty (x.Html)).FirstOrDefault ();

							if (report != null)
							{
								var form = new BrirelioCompletionForm ();
								form.Load (report);
								SilentProgram.Owner.Run (form, SilentProgram.FindOwnerHandle ());
								completionExecuted = true;
							}
						}
						else
						{
							completionExecuted = SilentProgram.ExecuteCompletion (sourcePath);
						}
						if (!completionExecuted)
						{
							MessageBox.Show (
								SilentProgram.FindOwnerHandle (),
								Resources.DialogCompletionImpossible,
								Resources.DialogCompletionTitle,
								MessageBoxButtons.OK,
								MessageBoxIcon.Hand,
								MessageBoxDefaultButton.Button1);
						}

						result = 0;
						break;
					}

					if (SilentProgram.options.ContainsKey ("options"))
					{
						var form = new BrirelioOptionsForm ();
						SilentProgram.Owner.Run (form, SilentProgram.FindOwnerHandle ());

						if (form.CompletionRequested == false)
						{
							result = 0;
							break;
						}
						else
						{
							// launch completion
							SilentProgram.options["completion"] = "";
							continue;
						}
					}
					else
					{
						// Only the first positional argument becomes the command. If it is
						// missing, args[1] throws, and the catch records the crash with result 1.
						var effectiveArgs = new string[] { args[1] };
						var success       = false;

						// The helper shows a wait dialog while Engine.Execute runs, and Engine
						// reports web activity to its Callback. Leaving the using block closes the
						// dialog if the callback has not already.
						using (var activityHelper = new WebActivityHelper (SilentProgram.FindOwnerHandle ()))
						{
							Engine.RegisterCommandCallback ("brirelio upload", (sender, e) => SilentProgram.FilterBrirelioUpload ());
							Engine.DefineWebActivityCallback (activityHelper.Callback);
							success = Engine.Execute (effectiveArgs, options);
						}

						// A report left by Engine is shown whether or not execution succeeded.
						var lastReportPath = Brirelio.TransmissionReport.LastPath;
						if (!string.IsNullOrEmpty (lastReportPath))
						{
							var form = new BrirelioResultForm ();
							var report = new Brirelio.TransmissionReport (lastReportPath);
							form.Load (report);
							SilentProgram.Owner.Run (form, SilentProgram.FindOwnerHandle ());
						}

						if (success)
						{
							result = 0;
						}
					}

					break;
				}
			}
			catch (Exception e)
			{
				// A failure to load System.Xml.Linq is treated as a missing .NET 3.5. The prompt
				// follows the UI language, and Yes opens a download page in that language.
				if (e.Message.Contains ("'System.Xml.Linq, Version="))
				{
					string text;
					string language;

					switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
					{
						case "de":
							text = "Das Microsoft .NET 3.5 Framework ist auf dieser Maschine\nnicht installiert. XGen kann nicht ausgeführt werden.\n\nMöchten Sie Microsoft .NET 3.5 herunterladen ?";
							language = "de";
							break;
						case "fr":
							text = "Le framework Microsoft .NET 3.5 n'est pas installé sur\ncette machine. XGen ne peut s'exécuter.\n\nSouhaitez-vous télécharger Microsoft .NET 3.5 ?";
							language = "fr";
							break;
						default:
							text = "The Microsoft .NET 3.5 framework is not installed on this\ncomputer. XGen cannot run.\n\nWould you like to download Microsoft .NET 3.5?";
							language = "en";
							break;
					}

					if (MessageBox.Show (text, "Crésus XGen", MessageBoxButtons.YesNo) == DialogResult.Yes)
					{
						Process.Start ("http://www.microsoft.com/downloads/info.aspx?na=90&p=&SrcDisplayLang=" + language + "&SrcCategoryId=&SrcFamilyId=ab99342f-5d1a-413d-8319-81da479ab0d7&u=http%3a%2f%2fdownload.microsoft.com%2fdownload%2f0%2f6%2f1%2f061f001c-8752-4600-a198-53214c69b51f%2fdotnetfx35setup.exe");
					}
				}

				Console.Error.WriteLine ("XGen crashed : {0}", e.Message);
				Console.Error.WriteLine (e.StackTrace);
			}

			// For app.exe cmd out.txt, args has three entries and out.txt receives all captured
			// Console text in the system default encoding.
			if (args.Count > 2)
			{
				File.WriteAllText (args[2], str.ToString (), System.Text.Encoding.Default);
			}

			Environment.Exit (result);
		}

		/// <summary>
		/// A switch counts as present whatever its value, so -showsubst=no still shows the dialog.
		/// </summary>
		private static bool InstallCertificates { get { return SilentProgram.options.ContainsKey ("install-certificates"); } }
		private static bool ElevatedExecution { get { return SilentProgram.options.ContainsKey ("elevated-execution"); } }
		private static bool ShowSubstitutionDialog { get { return SilentProgram.options.ContainsKey ("showsubst"); } }
		private static bool UseGenericDialog { get { return SilentProgram.options.ContainsKey ("use-generic-dialog"); } }

		public static string OptionsCommandFilePath
		{
			get
			{
				SilentProgram.options.TryGetValue ("optcmdfile", out string path);
				return path;
			}
		}

		internal static bool IsTestCase
		{
			get
			{
				return SilentProgram.options.ContainsKey ("testcase");
			}
		}

		private static CultureInfo Culture
		{
			get
			{
				// Only fr and de map to fixed culture identifiers. Any other -lang value, or none,
				// gives the current culture.
				if (SilentProgram.options.TryGetValue ("lang", out var lang))
				{
					if (lang == "fr")
					{
						return new CultureInfo (4108);
					}
					else if (lang == "de")
					{
						return new CultureInfo (2055);
					}
				}

				return CultureInfo.CurrentCulture;
			}
		}

		internal static bool IsOffline
		{
			get
			{
				return SilentProgram.options.ContainsKey ("offline");
			}
		}

		/// <summary>
		/// Keeps a wait dialog on its own thread so the caller stays free for Engine.Execute. form
		/// and ready are written by that thread and polled by the caller.
		/// </summary>
		private class WebActivityHelper : IDisposable
		{
			public WebActivityHelper(IWin32Window owner)
			{
				this.owner = owner;
				this.thread = new Thread (this.ExecuteThread);
				this.thread.Start ();
			}

			/// <summary>
			/// true waits until the form is loaded, then switches it to the uploading view on its
			/// own thread. false closes it.
			/// </summary>
			public void Callback(bool active)
			{
				if (active)
				{
					this.WaitFormReady ();

					this.form.Invoke ((InvokeAction) (() =>
					{
						if (this.form is BrirelioWaitForm form)
						{
							form.SwitchToWaitOperation (WaitOperation.Uploading);
						}
					}));
				}
				else
				{
					this.Dispose ();
				}
			}

			private void ExecuteThread()
			{
				// ShowDialog blocks this thread in the form's message loop until the form closes.
				// The Load handler marks the point from which Invoke calls get processed.
				this.form = GetWaitForm (WaitOperation.Processing);
				this.form.Load += (e, q) => this.ready = true;
				this.form.ShowDialog (this.owner);
			}

			private void WaitFormReady()
			{
				// Polls every 10 ms until the form exists and has loaded.
				while (this.form == null || !this.ready)
				{
					Thread.Sleep (10);
				}
			}

			/// <summary>
			/// The disposed flag makes a second call, such as Callback(false) followed by the using
			/// block, skip the close. Joining a thread that has already finished returns at once.
			/// </summary>
			public void Dispose()
			{
				if (!this.disposed)
				{
					this.WaitFormReady ();
					this.form.Invoke ((InvokeAction) (() => this.form.Close ()));
					this.disposed = true;
				}

				if (this.thread != null)
				{
					this.thread.Join ();
				}
			}

			private readonly Thread thread;
			private readonly IWin32Window owner;
			private Form form;
			private bool disposed;
			private bool ready;
		}

		private class Owner : IWin32Window
		{
			public Owner(IntPtr handle)
			{
				this.handle = handle;
			}

			public IntPtr Handle { get { return this.handle; } }

			/// <summary>
			/// With no owner the form runs its own message loop through Application.Run. With an
			/// owner it is shown modally over that window.
			/// </summary>
			public static void Run(Form form, Owner owner)
			{
				if (owner == null)
				{
					Application.Run (form);
				}
				else
				{
					form.ShowDialog (owner);
				}
			}

			public static DialogResult ShowDialog(Form form, Owner owner)
			{
				if (owner == null)
				{
					return form.ShowDialog ();
				}
				else
				{
					return form.ShowDialog (owner);
				}
			}

			private readonly IntPtr handle;
		}

		/// <summary>
		/// -handle=1A2B is read as hex 0x1A2B = 6699 and becomes the owner. An empty, non-hex, zero
		/// or negative value falls through to the process search.
		/// </summary>
		private static Owner FindOwnerHandle()
		{
			//	Si le processus parent spécifie explicitement la fenêtre qui servira de
			//	parent pour les dialogues de XGen, on retourne simplement cette fenêtre.

			if (SilentProgram.options.TryGetValue ("handle", out string handleStr))
			{
				if (!string.IsNullOrEmpty (handleStr))
				{
					if (long.TryParse (handleStr, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long handleLng))
					{
						if (handleLng > 0)
						{
							return new Owner (new IntPtr (handleLng));
						}
					}
				}
			}

			//	Il faut chercher le processus 'salaires8.exe'. Si ce processus existe,
			//	c'est lui qui servira de parent pour notre propre fenêtre :

			Owner owner = null;

			// When several processes match, the last one wins. With none the result is null and
			// dialogs open without a parent.
			foreach (var process in Engine.FindProcesses ("salaires8"))
			{
				owner = new Owner (process.MainWindowHandle);
			}

			return owner;
		}

		/// <summary>
		/// For a source of dir\pay.xml this opens dir\pay.htm with its default program and returns
		/// true. A missing source or a missing file gives false.
		/// </summary>
		private static bool ExecuteCompletion(string sourcePath)
		{
			if (string.IsNullOrEmpty (sourcePath))
			{
				return false;
			}

			var directory = Path.GetDirectoryName (sourcePath);
			var basename = Path.GetFileNameWithoutExtension (sourcePath) + ".htm";
			var fullname = Path.Combine (directory, basename);

			if (File.Exists (fullname))
			{
				Process.Start (fullname);
				return true;
			}
			else
			{
				return false;
			}
		}

		private static void FilterBrirelioUpload()
		{
		}

		private static void HandleCurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			var ex = (Exception) e.ExceptionObject;
			LogException ("DomainException", ex);
		}

		private static void HandleApplicationThreadException(object sender, ThreadExceptionEventArgs e)
		{
			var ex = e.Exception;
			LogException ("ThreadException", ex);
		}

		/// <summary>
		/// The file name holds the time as zero-padded year-month-day hour-minute-second, so
		/// crashes in different seconds get separate files. Each exception in the inner chain adds
		/// its message, source and stack trace.
		/// </summary>
		private static void LogException(string source, Exception ex)
		{
			var text = new StringBuilder ();
			var date = System.DateTime.Now;
			var name = string.Format ("xgen-crash {0:0000}-{1:00}-{2:00} {3:00}-{4:00}-{5:00}.log", date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
			var path = Path.Combine (Path.GetTempPath (), name);
			var message = $"XGen (Silent) crash : {source}\nException : {ex.Message}\n\nEnvoyez le fichier '{path}' à bugs@vendor.example.";

			text.AppendLine (string.Format ("Date      : {0} - {1}", System.DateTime.Now.ToShortDateString (), System.DateTime.Now.ToShortTimeString ()));
			text.AppendLine ($"Exception : {source}");
			text.AppendLine ($"Windows   : {Environment.OSVersion.VersionString}");
			text.AppendLine ($"User      : {Environment.UserName}");
			text.AppendLine ($"Thread    : {Thread.CurrentThread.Name ?? "<unknown>"}");

			while (ex != null)
			{
				text.AppendLine ("----------------------------------------------------------------------");
				text.AppendLine (ex.Message);
				text.AppendLine ("----------------------------------------------------------------------");
				text.AppendLine (ex.Source);
				text.AppendLine (ex.StackTrace);
				ex = ex.InnerException;
			}

			// A failed write is ignored. The finally exits with code 1 even if the message box
			// throws.
			try
			{
				File.WriteAllText (path, text.ToString ());
			}
			catch
			{
			}

			try
			{
				MessageBox.Show (message, "XGen : Crash non récupérable", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			finally
			{
				Environment.Exit (1);
			}
		}

		private delegate void InvokeAction();

		/// <summary>
		/// Runs action on a worker thread while a modal wait dialog blocks this thread over form,
		/// and the worker closes the dialog through form.Invoke. An exception from action is kept
		/// and rethrown after the join, wrapped with the original as the inner exception.
		/// </summary>
		internal static void ExecuteAsync(Form form, ThreadStart action)
		{
			Exception throwEx = null;
			var waitForm = SilentProgram.GetWaitForm (WaitOperation.Uploading);

			var thread = new Thread (() =>
			{
				try
				{
					action.Invoke ();
				}
				catch (Exception e)
				{
					throwEx = e;
				}

				form.Invoke ((InvokeAction) (() => waitForm.Close ()));
			});

			thread.Start ();
			waitForm.ShowDialog (form);
			thread.Join ();

			if (throwEx != null)
			{
				throw new ApplicationException ("Thread exception: " + throwEx.Message, throwEx);
			}
		}

		/// <summary>
		/// Reading Handle creates the window handle on the calling thread, so Invoke from other
		/// threads works before the form is shown.
		/// </summary>
		internal static Form GetWaitForm(WaitOperation waitOperation)
		{
			if (SilentProgram.UseGenericDialog)
			{
				var form = new GenericWaitForm ();
				var handle = form.Handle;
				return form;
			}
			else
			{
				var form = new BrirelioWaitForm (waitOperation);
				var handle = form.Handle;
				return form;
			}
		}

		/// <summary>
		/// -lang=fr gives options["lang"] = "fr" (pos 5, so the key is the 4 characters after the
		/// dash). -offline gives an empty value, and a repeated key keeps its last value. All other
		/// arguments are returned in order.
		/// </summary>
		private static List<string> ParseOptions(IEnumerable<string> args)
		{
			SilentProgram.options = new Dictionary<string, string> ();
			var list = new List<string> ();

			foreach (var arg in args)
			{
				if (arg.StartsWith ("-"))
				{
					var pos = arg.IndexOf ('=');
					if (pos < 0)
					{
						SilentProgram.options[arg.Substring (1)] = "";
					}
					else
					{
						SilentProgram.options[arg.Substring (1, pos - 1)] = arg.Substring (pos + 1);
					}
				}
				else
				{
					list.Add (arg);
				}
			}

			return list;
		}

		private static Dictionary<string, string> options;
	}
}
