/*
 * Appends timestamped lines to a text file per day and user under a Log folder resolved from the
 * user config. A stateless instance instead hands every WriteLine message to the global log. The
 * first line written by a stateful instance starts a background purge of old log files. Exceptions
 * are written as type, message and stack trace, indented by depth and following inner exceptions.
 * A failure while writing a line falls back to the crash log and the global log.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Quanotra.Banking.Base;
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Base.Core;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Storage.Exceptions;
using Quanotra.Banking.Storage.Implementation.File;
using Quanotra.Banking.Storage.Log;


namespace Quanotra.Banking.Storage.Implementation.Log
{

    /// <summary>
    /// An implementation of a logger that is going to be used by the storage
    /// </summary>
    internal class Logger : ILogger
    {
        public Logger()
            : this(false)
        {
        }

        public Logger(bool isStateless)
        {
            this.IsStateless = isStateless;
            this.LogsPurged = false;
        }


        #region Public methods

        /// <summary>
        /// Creates a stateless logger that writes to the global log.
        /// </summary>
        /// <returns>The stateless version of this logger</returns>
        public ILogger AsStateless()
        {
            // Returns a new instance with its own flags. It never purges, because the stateless
            // path returns before the purge check.
            return new Logger(true);
        }

        /// <summary>
        /// Depth sets the indent at two spaces per level, so depth 2 indents by 4. The chain is
        /// followed through InnerException, but an AggregateException recurses into each inner
        /// exception one level deeper and then stops the outer loop.
        /// </summary>
        public void WriteLine(IUserConfig config, Exception ex, int depth = 0)
        {
            try
            {
                var indent = new string(' ', depth * 2);

                this.WriteLine(config);

                while (ex != null)
                {
                    this.WriteIndentedLines(config, indent, ex.GetType().FullName);
                    this.WriteIndentedLines(config, indent, ex.GetExtMessage());
                    this.WriteIndentedLines(config, indent, ex.StackTrace);

                    this.WriteLine(config);
                    this.WriteLine(config);

                    if (ex is AggregateException aggregateException)
                    {
                        foreach (var innerEx in aggregateException.InnerExceptions)
                        {
                            this.WriteLine(config, innerEx, depth + 1);
                        }

                        break;
                    }

                    ex = ex.InnerException;
                }
            }
            catch (Exception loggingEx)
            {
                this.WriteCrash(ex, "Could not log exception: \"{0}\"", loggingEx.GetExtMessage());
            }
        }
        /// <summary>
        /// The message always goes through string.Format, so literal braces in a format must be
        /// doubled even when no args are given.
        /// </summary>
        public void WriteLine(IUserConfig config, string format, params object[] args)
        {
            this.WriteLine(config, string.Format(CultureInfo.InvariantCulture, format, args));
        }


        /// <summary>
        /// Still produces a timestamped line, whose text is empty.
        /// </summary>
        public void WriteLine(IUserConfig config)
        {
            this.WriteLine(config, "");
        }


        /// <summary>
        /// Stateless instances skip both the purge and the file. A stateful instance starts the
        /// purge once and then writes only when both config and message are non-null.
        /// </summary>
        public void WriteLine(IUserConfig config, string message)
        {
            if (this.IsStateless)
            {
                this.WriteGlobal(message);
                return;
            }


            // PurgeLogs returns a running task that is not awaited, so the purge overlaps this
            // write. The flag is set at once so the purge starts only once per instance.
            if (!this.LogsPurged)
            {
                this.PurgeLogs(config);
                this.LogsPurged = true;
            }

            if (config != null
                && message != null)
            {
                var userName = InterfaceProvider.Provide<IPlatform>()
                    .GetUserName();
                // The name is the local date as yyyy-MM-dd, a dot, the user name and .txt. The
                // date prefix is what PurgeLogs later parses back.
                var logFilePath = SystemPaths.GetRealPath(
                    config,
                    SystemPaths.CombinePath(
                        new[]
                        {
                            @"Log",
                            DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                            + "."
                            + userName
                            + ".txt"
                        }
                    ));
                var logFilePathDir = SystemPaths.GetDirectoryName(logFilePath);
                try
                {
                    Directory.CreateDirectory(logFilePathDir);

                    // The prefix holds the time to the millisecond and the process id, so lines
                    // from several processes in one file can be told apart.
                    var messageToBeLogged =
                          "["
                          + DateTime.Now.ToString("HH:mm:ss:fff", CultureInfo.InvariantCulture)
                          + "-"
                          + Process.GetCurrentProcess()
                              .Id
                          + "] "
                          + message;

                    // Append mode with ReadWrite sharing lets other writers and readers keep the
                    // file open. The file is opened and closed for every line.
                    using (var stream = new StreamWriter(
                        new FileStream(
                            logFilePath,
                            FileMode.Append,
                            FileAccess.Write,
                            FileShare.ReadWrite
                        )))
                    {
                        stream.WriteLine(messageToBeLogged);
                        stream.Flush();
                    }
                }
                catch (DirectoryNotFoundException)
                {
                    // A missing directory drops the line silently.
                    return;
                }
                catch (Exception ex)
                {
                    // Other failures go to the crash log, and the line itself is redirected to the
                    // global log.
                    this.WriteCrash(ex, "Could not log message");
                    this.WriteGlobal("Redirected from store log: \"{0}\"", message);
                }
            }
        }


        public void WriteCrash(Exception ex, string message)
        {
            LogExtensions.LogCrash(ex, message);
        }

        public void WriteGlobal(string format, params object[] args)
        {
            LogExtensions.LogGlobal(format, args);
        }


        public void WriteCrash(Exception ex, string format, params object[] args)
        {
            this.WriteCrash(ex, string.Format(CultureInfo.InvariantCulture, format, args));
        }


        #endregion

        #region Private methods

        /// <summary>
        /// Null text writes nothing. Every piece produced by splitting on '\n' or '\r', including
        /// empty ones, becomes its own indented line.
        /// </summary>
        private void WriteIndentedLines(IUserConfig config, string indent, string text)
        {
            if (text != null)
            {
                text = text.CanonicalizeNewLines();

                var lines = text.Split(new[] { '\n', '\r' });

                foreach (var line in lines)
                {
                    this.WriteLine(config, indent + line);
                }
            }
        }


        /// <summary>
        /// Purges the logs.
        /// Deletes all old log files (older than <see cref="Logger.ExpirationDays"/>).
        /// </summary>
        private Task PurgeLogs(IUserConfig config)
        {
            // Parses the part of each file name before the first dot as a yyyy-MM-dd date. A
            // failure on one file is logged and the loop moves on. A missing Log folder ends the
            // purge quietly.
            return Task.Run(
                () =>
                {
                    try
                    {
                        var logFiles = SystemPaths
                            .EnumerateFiles(SystemPaths.GetRealPath(config, @"Log"))
                            .ToArray();

                        foreach (var logFile in logFiles)
                        {
                            var fileName = Path.GetFileName(logFile);
                            var logDate = fileName.Substring(0, fileName.IndexOf('.'));
                            try
                            {
                                var isValidLogDateFormat =
                                    DateTime.TryParseExact(
                                        logDate,
                                        "yyyy-MM-dd",
                                        CultureInfo.InvariantCulture,
                                        DateTimeStyles.None,
                                        out var date
                                    );

                                // A name that does not parse leaves date at DateTime.MinValue, so
                                // its age exceeds the limit and this branch deletes it. A file
                                // dated 91 days ago is deleted, while one dated 30 days ago is
                                // kept.
                                if ((DateTime.Now - date).TotalDays > Logger.ExpirationDays)
                                {
                                    System.IO.File.Delete(logFile);
                                }
                                else if (!isValidLogDateFormat)
                                {
                                    System.IO.File.Delete(logFile);
                                }
                            }
                            catch (Exception ex)
                            {
                                this.WriteCrash(ex, "Error purging log at {0}: \"{1}\"", logFile, ex.GetFullMessage());
                            }
                        }
                    }
                    catch (DirectoryNotFoundException)
                    {
                        return;
                    }
                    catch (Exception ex)
                    {
                        this.WriteCrash(ex, "Error purging logs: \"{0}\"", ex.GetFullMessage());
                    }
                }
            );
        }

        #endregion


        /// <summary>
        /// Age in days beyond which PurgeLogs deletes a file, compared against the fractional
        /// TotalDays.
        /// </summary>
        private static readonly int ExpirationDays = 90;

        /// <summary>
        /// Set on the first stateful write so the purge runs once per instance.
        /// </summary>
        private bool LogsPurged;

        private bool IsStateless;
    }
}
