/*
 * Entry point that opens a log in a temporary file and may replace the command line with the lines
 * of a ticket file. It then picks a mode by argument count: no arguments open MainForm, one or two
 * are a syntax error, and three or more run AppLauncher. The log is shared with the rest of the
 * program as Program.Log and is closed at the end of each mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Quanotra.YellowTool.Dialogs;
using YellowConnection.B2B;
using System.IO;
using System.Runtime.InteropServices;

namespace Quanotra.YellowTool
{
    public class Program
    {
        /// <summary>
        /// Latin-1 is used both to read ticket files and for the log files AppEngine writes.
        /// </summary>
        internal static readonly Encoding IsoEncoding = Encoding.GetEncoding ("iso-8859-1");

        /// <summary>
        /// Win32 ShowWindow show-state values for normal display and for hiding.
        /// </summary>
        const int SW_SHOWNORMAL = 1;
        const int SW_HIDE = 0;

        [DllImport ("user32.dll")]
        static extern int ShowWindow(IntPtr handle, int show_state);
        [DllImport ("kernel32.dll")]
        static extern IntPtr GetConsoleWindow();

        public static TextWriter Log
        {
            get
            {
                return Program.log;
            }
        }

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles ();
            Application.SetCompatibleTextRenderingDefault (false);

            tempFileName = Path.GetTempFileName ();
            Program.log = new StreamWriter (tempFileName);
            Program.log.WriteLine ("YellowTool, Release Build.\nCommand line arguments:");
            DumpArgs (args);

            if (args.Length == 2)
            {
                if (args[0] == "ticket")
                {
                    args = ReadFileLinesIsoLatin (args[1]);
                    DumpArgs (args);
                }
            }
            else if (args.Length >= 1 && args[0].ToLowerInvariant().EndsWith (".ytticket") && File.Exists (args[0]))
            {
                args = ReadFileLinesIsoLatin (args[0]);
                DumpArgs (args);
            }

            // An empty ticket file also ends up here and opens the dialog.
            if (args.Length == 0)
            {
                Dialogs.MainForm main = new Dialogs.MainForm ();
                Application.EnableVisualStyles ();
                Application.Run (main);
                Program.log.Flush ();
                Program.log.Close ();
            }
            else if (args.Length < 3)
            {
                Program.log.WriteLine (String.Format ("YellowTool: incorrect command line syntax"));
                Program.log.Close ();
            }
            else
            {
                // With exactly three arguments the launcher still runs, but Execute returns
                // without work because it needs four.
                HideConsoleWindow ();
                AppLauncher.ExecuteProgram (args);

                Program.log.WriteLine ("Done");
                Program.log.Flush ();
                Program.log.Close ();
            }
        }

        private static void DumpArgs(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                // Index 2 holds the password in both layouts Execute accepts, so it is masked.
                Program.log.WriteLine ("{0}: >>{1}<<", i, i == 2 ? "********" : args[i]);
            }
            Program.log.WriteLine ();
        }

        internal static void HideConsoleWindow()
        {
            // Only Windows has a console window to hide or show.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }
            ShowWindow (GetConsoleWindow (), SW_HIDE);
        }

        internal static void ShowConsoleWindow()
        {
            // Only Windows has a console window to hide or show.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }
            ShowWindow (GetConsoleWindow (), SW_SHOWNORMAL);
        }

        private static string[] ReadFileLinesIsoLatin(string file_name)
        {
            return ReadFileLines (file_name, IsoEncoding);
        }

        /// <summary>
        /// Reading stops when ReadLine returns null, so a final newline adds no empty argument, but
        /// blank lines inside the file become empty arguments.
        /// </summary>
        private static string[] ReadFileLines(string file_name, Encoding encoding)
        {
            List<string> lines = new List<string> ();

            using (var stream = new StreamReader (file_name, encoding))
            {
                while (true)
                {
                    var line = stream.ReadLine ();
                    if (line == null)
                    {
                        break;
                    }
                    lines.Add (line);
                }
            }

            return lines.ToArray ();
        }

        private static TextWriter log;
        private static string tempFileName;
    }
}
