/*
 * Entry point of the shell. It initializes the interface providers, parses command-line options
 * into static fields and ProgramOptions, and resolves the communication protocol and logging flag
 * from configuration. It then optionally starts the servers, announces them and blocks until
 * shutdown. Order matters: option handlers and checks resolve services through InterfaceProvider,
 * and CheckUseCommunication reads flags set during parsing. Shutdown runs through the
 * ProgramLifetimeManager token. Q and Ctrl+C dispose ServerLauncher, the parent watcher cancels
 * the token directly, and the console wait loop ends once the token is cancelled.
 */
using Quanotra.Banking.Api;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Core;
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Shell.Backend;
using Quanotra.Banking.Shell.Communication.Announce;
using Quanotra.Banking.Storage;
using Quanotra.Banking.Storage.File;
using Quanotra.Banking.Storage.Log;
using NDesk.Options;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Quanotra.Banking.Shell
{
    internal class Program
    {


        [STAThread]
        private static void Main(string[] args)
        {
            // Any exception escaping startup or the shell loop is logged as a crash, and the
            // process ends with exit code 1.
            try
            {
                Console.WriteLine("Cresus Banking Shell (PID {0})", Process.GetCurrentProcess().Id);
                // Must come first, because option callbacks such as Version and SetSecure, and
                // every later check, resolve services through InterfaceProvider.
                AppInitializer.Instance.Initialize();
                TryLaunchDebug();
                // Parsing runs the option callbacks immediately, so -h and -v exit here with code
                // 0 before anything else starts.
                ProcessCommandLineOptions(args);
                // Runs after option parsing because it reads ProgramOptions.Shared.
                CheckUseCommunication();
                CheckLogCommunication();

                // Skip(1) leaves the first argument out of the logged text; for args {"-l", "-p",
                // "42"} it logs "-p 42".
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteGlobal("Starting app with args: {0}", string.Join(" ", args.Skip(1).ToArray()));

                // Launch precedes announce. RunShell blocks only when -l was given; otherwise Main
                // returns right after the optional announce.
                TryLaunch();
                TryAnnounce();
                RunShell().Wait();
            }
            catch (Exception e)
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteCrash(e, "The shell encountered a fatal error");

                Environment.Exit(1);
            }
            finally
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteGlobal("Cresus Banking Shell has shut down");
            }

        }


        private static void ProcessCommandLineOptions(string[] args)
        {
            // Each entry maps short and long names to a callback. A trailing "=" makes the option
            // require a value, which NDesk.Options passes to the callback. Flags without "=" also
            // receive a string argument, which these callbacks ignore. Callbacks run during Parse,
            // in command-line order.
            Options = new OptionSet()
            {
                { "a|announce=", "Announces the shell listening routes to the specified target", SetAnnounce },
                { "c|secure=", "Starts the shell in secure mode. All requests are tagged with a random encrypted security token", SetSecure },
                { "h|help", "Shows the help", Help },
                { "l|launch", "Launches the shell server", SetLaunch },
                { "p|parent=", "Specifies the parent pid and instance ID in the format pid;instanceID", SetParentProcess },
                { "s|shared", "Starts the shell in shared mode (all instances on same machine)", SetShared },
                { "v|version", "Shows the version of the application", Version },
            };

            // Parse returns the arguments it did not recognize; they are discarded here, so
            // unknown arguments have no effect.
            Options.Parse(args);
        }


        /// <summary>
        /// Prints the usage text and ends the process with exit code 0, so options after -h on the
        /// command line are never processed.
        /// </summary>
        private static void Help(string help)
        {

            Console.WriteLine("Usage:");
            Console.WriteLine("  Quanotra.Banking.Shell.exe [OPTIONS]*");
            Console.WriteLine();

            Console.WriteLine("Options:                    ");
            Console.WriteLine("-a,--announce <url>      Announces the server listening routes to the url (e.g. http://myurl:30/anc)");
            Console.WriteLine("-c,--secure <keypath>    Starts the server in secure mode. All requests are tagged with a random encrypted security token");
            Console.WriteLine("-h,--help                Shows this help");
            Console.WriteLine("-l,--launch              Launches the server");
            Console.WriteLine("-p,--parent <parent>     Specifies the parent pid and instance ID in the format pid;instanceID");
            Console.WriteLine("-s,--shared              Starts the server in shared mode (all instances on same machine)");
            Console.WriteLine("-v,--version             Shows the version of the application");

            Environment.Exit(0);
        }


        /// <summary>
        /// Prints a fixed "Release" label and the API version from IServiceFactory, then exits with
        /// code 0. This needs AppInitializer to have run.
        /// </summary>
        private static void Version(string help)
        {
            var applicationType = "Release";
            var version = InterfaceProvider.Provide<IServiceFactory>().GetCompleteApiVersion();

            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  Quanotra.Banking.Shell.exe - {0}, Version: {1}", applicationType, version));

            Environment.Exit(0);
        }


        /// <summary>
        /// Stores the target for TryAnnounce and hides the console window, which only has an effect
        /// on Windows.
        /// </summary>
        private static void SetAnnounce(string announce)
        {
            AnnounceEndpoint = announce;
            HideConsole();
        }


        /// <summary>
        /// Any failure here is reported and swallowed; the shell then runs with the default settings
        /// (no SecurityInfo).
        /// </summary>
        private static void SetSecure(string keyPath)
        {
            // Several cases reach the catch. A read failure, an empty or whitespace file, or a
            // blank EncryptionKey each end up there. So does a factory that returns null: the
            // null-conditional skips WithKeyPath, leaves SecurityInfo null, and the key check then
            // fails.
            try
            {
                var securityInfoJson = InterfaceProvider.Provide<IFileReader>().Read(null, keyPath);

                if (string.IsNullOrWhiteSpace(securityInfoJson))
                {
                    throw new ArgumentException("Security info file is empty");
                }

                ProgramOptions.Instance.SecurityInfo = InterfaceProvider
                    .Provide<ISecurityInfoFactory>()
                    .CreateFromJson(securityInfoJson)?
                    .WithKeyPath(keyPath);

                if (string.IsNullOrWhiteSpace(ProgramOptions.Instance.SecurityInfo?.EncryptionKey))
                {
                    throw new ArgumentException("Security info file is corrupted or no encryption key is provided");
                }
            }
            catch (Exception e)
            {
                ProgramOptions.Instance.SecurityInfo = null;
                Console.WriteLine("Could not extract security information from path {0}, using default settings", keyPath);
                Console.WriteLine(e.GetFullMessage());
            }
        }


        private static void SetShared(string shared)
        {
            Console.WriteLine("Shared mode is not implemented in this version. See https://tracker.example/issues/512");
            Environment.Exit(1);

            ProgramOptions.Instance.Shared = true;
        }


        private static void SetLaunch(string launch)
        {
            LaunchServer = true;
        }


        /// <summary>
        /// Accepts either "pid" or "pid;instanceID". For
        /// "1234;0f8fad5b-d9cb-469f-a165-70867728950e" it sets ParentPid to 1234 and
        /// ParentInstanceId to that Guid. It also sets the log folder identifier to
        /// "1234-0f8fad5b", the pid plus the first eight characters as typed. Any parse failure
        /// ends the process with exit code 1.
        /// </summary>
        private static void SetParentProcess(string parent)
        {
            try
            {
                if (parent.Contains(";"))
                {
                    // Only the first two parts are read; any further ';'-separated parts are
                    // ignored.
                    var parts = parent.Split(";");

                    ParentPid = int.Parse(parts[0]);
                    ParentInstanceId = Guid.Parse(parts[1]);
                    // Guid.Parse has already succeeded on parts[1], so it is long enough for the
                    // [..8] slice.
                    LogExtensions.LogFolderIdentifier = string.Format(CultureInfo.InvariantCulture, "{0}-{1}", ParentPid, parts[1][..8]);
                }
                else
                {
                    // Without an instance ID, ParentInstanceId stays null and the log folder
                    // identifier is left unchanged.
                    ParentPid = int.Parse(parent);
                }
            }
            catch (Exception)
            {
                Console.WriteLine("Parent arg {0} is not valid, format must be pid;instanceID", parent);
                Environment.Exit(1);
            }
        }


        private static void TryAnnounce()
        {
            // Nothing is announced unless -a supplied a non-blank target.
            if (!string.IsNullOrWhiteSpace(AnnounceEndpoint))
            {
                // Optional delay from configuration, in milliseconds; a missing or non-positive
                // value means no wait. For example, 1500 holds startup for 1.5 s before
                // announcing.
                var announceDelay = InterfaceProvider.Provide<IConfiguration>().GetInt("TestShellAnnounceDelay");

                if (announceDelay != null && announceDelay > 0)
                {
                    InterfaceProvider.Provide<ILogger>().WriteGlobal("Delaying announce of {0} ms", announceDelay);
                    System.Threading.Thread.Sleep((int)announceDelay);
                }

                // Announces with this run's InstanceId, which is a fresh Guid per process.
                Announcer.Instance.Announce(InstanceId, AnnounceEndpoint);
            }
        }


        private static void TryLaunch()
        {
            // Only -l starts the servers. The parent instance ID passed along is null unless -p
            // supplied one.
            if (LaunchServer)
            {
                InterfaceProvider
                  .Provide<ILogger>()
                  .WriteGlobal("Starting server...");

                ServerLauncher.Instance.Launch(InstanceId, ParentInstanceId);
            }

        }


        private static async Task RunShell()
        {
            // Without -l nothing is kept alive: RunShell completes at once and Main finishes.
            if (LaunchServer)
            {
                Console.WriteLine("Press q to quit");

                // Setting Cancel stops Ctrl+C from terminating the process outright, so shutdown
                // goes through ServerLauncher.Dispose the same way as the Q key.
                Console.CancelKeyPress += delegate (object sender, ConsoleCancelEventArgs e)
                {
                    e.Cancel = true;

                    InterfaceProvider
                      .Provide<ILogger>()
                      .WriteGlobal("Received Ctrl+C console request. Closing...");

                    ServerLauncher.Instance.Dispose();
                };

                // Starts the parent watcher on its own task before blocking. It does nothing when
                // -p was not given.
                ExitOnParentProcessTermination();

                await WaitConsoleQPressed();
            }
        }


        /// <summary>
        /// Polls the console every 200 ms on a pool thread. Pressing Q only disposes
        /// ServerLauncher; the loop ends once the ProgramLifetimeManager token is cancelled. In the
        /// shown code that happens through Exit, called from ServerLauncher's force-disposing timer
        /// or from the parent watcher.
        /// </summary>
        private static Task WaitConsoleQPressed()
        {
            return Task.Run(() =>
            {
                System.Threading.CancellationToken token;

                do
                {
                    //This avoids an exception when launching with auto-colors extension
                    try
                    {
                        // Console.KeyAvailable throws InvalidOperationException when input is
                        // redirected; catching it keeps the loop polling instead of ending the
                        // task.
                        if (Console.KeyAvailable)
                        {
                            var key = Console.ReadKey(true);

                            if (key.Key == ConsoleKey.Q)
                            {
                                InterfaceProvider
                                      .Provide<ILogger>()
                                      .WriteGlobal("Received Q console request. Closing...");

                                ServerLauncher.Instance.Dispose();
                            }
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        //Nothing to do
                    }
                    finally
                    {
                        // In finally, so the pause and the token refresh also happen after a
                        // caught exception, and the loop never spins without sleeping.
                        System.Threading.Thread.Sleep(200);

                        token = ProgramLifetimeManager.Instance.GetToken();
                    }

                }
                while (!token.IsCancellationRequested);
            });
        }


        /// <summary>
        /// Polls the parent every 2 s while the lifetime token is not cancelled. The first time the
        /// parent is gone, it logs once and calls Exit. alertedTermination then stops further
        /// lookups, and the loop ends after the next sleep because Exit cancels the token.
        /// </summary>
        private static void ExitOnParentProcessTermination()
        {
            if (ParentPid != null)
            {
                Task.Run(() =>
                {
                    try
                    {
                        bool alertedTermination = false;

                        do
                        {
                            if (!alertedTermination)
                            {
                                // A null result covers a missing process, a failed lookup and a
                                // process whose name fails the filter in GetParentProcess. All of
                                // these are treated as a terminated parent.
                                var process = GetParentProcess();

                                if (process == null || process.HasExited)
                                {
                                  InterfaceProvider
                                       .Provide<ILogger>()
                                       .WriteGlobal("Parent process has terminated. Exiting...");

                                    alertedTermination = true;
                                    ProgramLifetimeManager.Instance.Exit();
                                }
                            }

                            System.Threading.Thread.Sleep(2000);
                        }
                        while (!ProgramLifetimeManager.Instance.GetToken().IsCancellationRequested);
                    }
                    catch (Exception e)
                    {
                        // An unexpected error also ends the program rather than leaving it running
                        // without a parent check.
                        InterfaceProvider
                             .Provide<ILogger>()
                             .WriteCrash(e, "Error during detection of parent process state");

                        ProgramLifetimeManager.Instance.Exit();
                    }
                });
            }
        }


        /// <summary>
        /// Returns the parent only if it is running and its name passes the filter. Any lookup
        /// error yields null, such as GetProcessById throwing for a pid that is not running.
        /// </summary>
        private static Process? GetParentProcess()
        {
            try
            {
                // The null-forgiving cast relies on the only caller, which runs this only when
                // ParentPid is set.
                var process = Process.GetProcessById((int)ParentPid!);

                //Check function kept for security as providing a wrong pid would result in closing any application the user works on
                if (process != null)
                {
                    var name = process.ProcessName.ToLowerInvariant();

                    // The lower-cased name must contain one of these substrings. Since "banking"
                    // and "sus bankin" both contain "bankin", a name matches whenever it contains
                    // "bankin" or "electron".
                    if (name.Contains("banking")
                      || name.Contains("sus bankin")
                      || name.Contains("bankin")
                      || name.Contains("electron"))
                    {
                        return process;
                    }
                    else
                    {
                        return null;
                    }
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }


        private static void TryLaunchDebug()
        {
            // When the Debug configuration flag is set, Debugger.Launch asks to attach a debugger.
            // This runs after initialization, so IConfiguration resolves, and before option
            // parsing.
            if (InterfaceProvider.Provide<IConfiguration>().GetBool("Debug").ToValue())
            {
                Debugger.Launch();
            }
        }


        private static void CheckLogCommunication()
        {
            // Turns on the flag that makes ResponseSender write each outgoing response and each
            // failed send to NetworkLogger.
            if (InterfaceProvider.Provide<IConfiguration>().GetBool("LogCommunication").ToValue())
            {
                InterfaceProvider
                                    .Provide<ILogger>()
                                    .WriteGlobal("Logging communication");

                ProgramOptions.Instance.LogCommunication = true;
            }
        }


        /// <summary>
        /// Shared mode forces Http. Otherwise a blank or "Default" UseCommunication value uses
        /// DefaultCommunicationProtocol. Any other value must parse as CommunicationProtocol, or
        /// the process exits with code 1.
        /// </summary>
        private static void CheckUseCommunication()
        {
            if (ProgramOptions.Instance.Shared)
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteGlobal("Using communication protocol Http because of shared mode");

                ProgramOptions.Instance.CommunicationProtocol = CommunicationProtocol.Http;

                return;
            }

            var communicationProtocol = InterfaceProvider
                .Provide<IConfiguration>()
                .GetString("UseCommunication");

            if (!string.IsNullOrWhiteSpace(communicationProtocol) && communicationProtocol != "Default")
            {
                try
                {
                    // For example, "Http" selects CommunicationProtocol.Http, while a value that
                    // ToEnum rejects by throwing lands in the catch.
                    var communication = communicationProtocol.ToEnum<CommunicationProtocol>();
                    var platform = InterfaceProvider.Provide<IPlatform>();

                    // The Messaging protocol ends the process on every platform; the first check
                    // only gives a platform-specific message.
                    if (communication == CommunicationProtocol.Messaging && !platform.IsRunningOnWindows())
                    {
                        Console.WriteLine("Messaging communication protocol is unsupported on {0}", platform.GetPlatform());
                        Environment.Exit(1);
                    }

                    if (communication == CommunicationProtocol.Messaging)
                    {
                        Console.WriteLine("Messaging communication protocol is unsupported in v6.0, but will be in v6.1");
                        Environment.Exit(1);
                    }

                    InterfaceProvider
                        .Provide<ILogger>()
                        .WriteGlobal("Using communication protocol {0}", communication);

                    ProgramOptions.Instance.CommunicationProtocol = communication;
                }
                catch (Exception)
                {
                    Console.WriteLine("Unsupported communication protocol {0}", communicationProtocol);
                    Environment.Exit(1);
                }
            }
            else
            {
                InterfaceProvider
                    .Provide<ILogger>()
                    .WriteGlobal("Using default OS communication protocol");

                ProgramOptions.Instance.CommunicationProtocol = ProgramOptions.DefaultCommunicationProtocol();
            }

        }


        /// <summary>
        /// Hides the window only on Windows. Elsewhere the console is left as is, and the kernel32
        /// and user32 imports are never called.
        /// </summary>
        private static void HideConsole()
        {
            var platform = InterfaceProvider.Provide<IPlatform>();

            if (platform.IsRunningOnWindows())
            {
                //This is a development decision, the console is used only for debugging
                //Using a console graphic interface may become the solution
                const int SW_HIDE = 0;
                // GetConsoleWindow returns the handle of the console attached to this process, and
                // SW_HIDE (0) is the Win32 show command that hides that window.
                ShowWindow(GetConsoleWindow(), SW_HIDE);
            }
        }


        #region Native methods


        [DllImport("kernel32.dll")]
        private static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);


        #endregion


        #region Instance fields


        /// <summary>
        /// Fresh for each process and passed to both the server launch and the announce.
        /// </summary>
        private static Guid InstanceId = Guid.NewGuid();
        private static bool LaunchServer = false;
        private static string? AnnounceEndpoint = null;
        /// <summary>
        /// Set only by -p; a non-null value is what enables the parent watcher.
        /// </summary>
        private static int? ParentPid = null;
        private static Guid? ParentInstanceId = null;


        private static OptionSet Options;


        #endregion
    }
}
