/*
 * Appends timestamped lines to shell.txt and shell-crash.txt in a per-day folder under the temp
 * directory, and echoes them to the console. LogGlobal writes general messages and hands its own
 * failures to LogCrash. LogCrash records messages and exception details, and falls back to the
 * console if writing fails. LogFolderIdentifier is added to the folder name, so folders with
 * different identifiers stay apart.
 */
using System;
using System.Globalization;
using System.IO;

namespace Quanotra.Banking.Base.Extensions
{
    public static class LogExtensions
    {
        /// <summary>
        /// Appended after the date and a dash; when it is null, the folder name ends with the dash.
        /// </summary>
        public static string LogFolderIdentifier;

        public static void LogCrash(this Exception ex, string message)
        {
            try
            {
                // FileMode.Append creates the file when absent, and FileShare.ReadWrite lets other
                // readers and writers keep it open at the same time.
                using var sw = new StreamWriter(new FileStream(Path.Combine(LogFolder, "shell-crash.txt").Normalize(), FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
                var acttime = "[" + DateTime.Now.ToString("HH:mm:ss:fff", CultureInfo.InvariantCulture) + "] ";
                if (message is not null)
                {
                    Console.WriteLine(message);
                    sw.WriteLine(acttime + message);
                }
                if (ex is not null)
                {
                    Console.WriteLine(ex.GetFullMessage());
                    Console.WriteLine(ex.StackTrace);
                    sw.WriteLine(acttime + ex.GetFullMessage());
                    sw.WriteLine(acttime + ex.StackTrace);
                }
                sw.Flush();
            }
            catch (Exception globalEx)
            {
                Console.WriteLine(globalEx.GetFullMessage());
            }
        }

        public static void LogGlobal(this string format, params object[] args)
        {
            try
            {
                // A missing directory is ignored silently; any other failure is passed to
                // LogCrash.
                using var sw = new StreamWriter(new FileStream(Path.Combine(LogFolder, "shell.txt").Normalize(), FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
                // A blank format writes nothing, but the file has already been opened and so
                // created.
                if (!string.IsNullOrWhiteSpace(format))
                {
                    Console.WriteLine(format, args);
                    var acttime = "[" + DateTime.Now.ToString("HH:mm:ss:fff", CultureInfo.InvariantCulture) + "] ";
                    sw.WriteLine(acttime + string.Format(format, args));
                }
                sw.Flush();
            }
            catch (DirectoryNotFoundException) { }
            catch (Exception ex) 
            { 
                // The raw format is logged, since formatting it may be what failed.
                ex.LogCrash("Could not log global message: " + format);
            }
        }

        /// <summary>
        /// Evaluated on every log call, so the folder follows the current local date and is created
        /// on first use each day.
        /// </summary>
        private static string LogFolder
        {
            get
            {
                var date = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                var folder = Path.Combine(Path.GetTempPath(), "Banking Logs", $"{date}-{LogFolderIdentifier}").Normalize();
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                return folder;
            }
        }
    }
}
