/*
 * Writes trace lines to System.Diagnostics.Trace and to a rolling file in a SyncTrace folder under
 * the temp path when the SyncTrace environment variable enables it. Every call rechecks that
 * folder and deletes files not accessed for three months, while the setting and the first trace
 * file are decided once and kept in static fields.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Quanotra.Synchro.Utility.IO.Model
{
    public class Trace
    {
        public static void WriteLine(string line)
        {
            if (IsTraceEnabled())
            {
                // Fully qualified because this class's own name hides System.Diagnostics.Trace.
                System.Diagnostics.Trace.WriteLine(line);
                // Errors while writing the file are ignored.
                try
                {
                    // Files roll over at 3,000,000 bytes: a new tick-named file becomes current,
                    // and the line that caused the switch goes only to System.Diagnostics.Trace.
                    if(new FileInfo(tmpFilename).Length< 3000000)
                    {
                        File.AppendAllText(tmpFilename, line);
                        File.AppendAllText(tmpFilename, "\n");
                    }
                    else
                    {
                        var tmp = Path.Combine(Path.GetTempPath(), "SyncTrace");
                        var x = Path.Combine(tmp, $"{DateTime.Now.Ticks}.trace");
                        if (!File.Exists(x))
                        {
                            using (var f = File.Create(x))
                            {
                            }
                        }
                        tmpFilename = x;
                    }

                }
                catch(Exception)
                {
                }
            }
        }

        private static bool IsTraceEnabled()
        {
            var tmp = Path.Combine(Path.GetTempPath(), "SyncTrace");

            if (Directory.Exists(tmp) == false)
            {
                Directory.CreateDirectory(tmp);
            }

            var aFiles = Directory.GetFiles(tmp);
            foreach(var a in aFiles)
            {
                FileInfo info = new FileInfo(a);
                if(info.LastAccessTime < DateTime.Now.AddMonths(-3))
                {
                    info.Delete();
                }
            }

            // First call only: creates the initial trace file even when tracing turns out to be
            // off, then reads SyncTrace from process, user and machine scopes in that order.
            if (computed == false)
            {
                var x = Path.Combine(tmp, $"{DateTime.Now.Ticks}.trace");
                if (!File.Exists(x))
                {
                    using (var f = File.Create(x))
                    {
                    }
                }
                tmpFilename = x;
                string environmentVariable = Environment.GetEnvironmentVariable("SyncTrace", EnvironmentVariableTarget.Process)
                    ?? Environment.GetEnvironmentVariable("SyncTrace", EnvironmentVariableTarget.User)
                    ?? Environment.GetEnvironmentVariable("SyncTrace", EnvironmentVariableTarget.Machine);

                System.Diagnostics.Trace.WriteLine("SyncTrace=" + environmentVariable);
                if (string.IsNullOrEmpty(environmentVariable))
                {
                    show = false;
                    computed = true;
                }
                else
                {
                    // Any non-empty value other than "false" in any letter case enables tracing,
                    // so "FALSE" disables it and "0" enables it.
                    show = !environmentVariable.ToLowerInvariant().Equals("false");
                    computed = true;
                }
            }

            return show;
        }

        private static bool show;
        private static bool computed;
        private static string tmpFilename;
    }
}
