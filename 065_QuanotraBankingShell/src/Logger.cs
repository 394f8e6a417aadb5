/*
 * Writes text lines to a log file in a "Banking Logs" folder under the temp directory, through one
 * shared instance created on first use. The constructor opens a uniquely named file, and WriteLine
 * appends and flushes each line. Failures in either step go to the ILogger from InterfaceProvider
 * instead of being thrown.
 */
using System;
using System.Globalization;
using System.IO;
using Quanotra.Banking.Base;
using Quanotra.Banking.Storage.Log;

namespace Quanotra.Banking.Shell
{
    internal class Logger
    {
        private static Logger instance;
        /// <summary>
        /// Stays null if the constructor fails, which makes WriteLine do nothing.
        /// </summary>
        private readonly StreamWriter Stream;

        public void WriteLine(string line)
        {
            try
            {
                if (this.Stream != null && line != null)
                {
                    this.Stream.WriteLine(line);
                    // Flushing after every line pushes each entry to the file right away.
                    this.Stream.Flush();
                }
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Cannot write to logger");
            }
        }

        public static Logger Instance
        {
            get
            {
                if (instance == null)
                {
                    // Created on first access, so no log file is opened until logging is used.
                    instance = new Logger();
                }
                return instance;
            }
        }

        private Logger()
        {
            try
            {
                var folder = Path.Combine(Path.GetTempPath(), "Banking Logs");
                // The hour uses a 12-hour "hh" format with no AM/PM marker, and the appended Guid
                // keeps file names distinct.
                var path = Path.Combine(
                    folder,
                    DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss", CultureInfo.InvariantCulture) + Guid.NewGuid() + ".txt");
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // FileMode.Create replaces any existing file at this path.
                this.Stream = new StreamWriter(
                    new FileStream(path, FileMode.Create, FileAccess.ReadWrite));
            }
            catch (Exception ex)
            {
                InterfaceProvider.Provide<ILogger>().WriteCrash(ex, "Cannot initialize logger");
            }
        }
    }
}
