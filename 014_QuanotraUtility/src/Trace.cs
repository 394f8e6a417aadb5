/*
 * Gates trace output on the SyncTrace environment variable. Calls to WriteLine and Execute compile
 * to nothing unless the calling code defines TRACE. When compiled in, they act only if
 * IsTraceEnabled finds the flag set, a result computed once and cached for the process.
 */
using System;
using System.Diagnostics;

namespace Quanotra.Utility
{
    /// <summary>
    /// Shares its name with System.Diagnostics.Trace, hence the fully qualified calls below.
    /// </summary>
    public static class Trace
    {
        static bool show;
        static bool computed;

        /// <summary>
        /// Write line in trace.
        /// </summary>
        /// <param name="line">Write this value</param>
        [Conditional("TRACE")]
        public static void WriteLine(string line)
        {
            if (IsTraceEnabled())
            {
                System.Diagnostics.Trace.WriteLine(line);
            }
        }

        /// <summary>
        /// Execute in trace.
        /// </summary>
        /// <param name="action">Actions executed</param>
        [Conditional("TRACE")]
        public static void Execute(Action action)
        {
            if (IsTraceEnabled())
            {
                action.Invoke();
            }
        }

        public static bool IsTraceEnabled()
        {
            // Once computed is true, later changes to SyncTrace are not seen.
            if (!computed)
            {
                // The process value wins, then the user value, then the machine value; the first
                // non-null one is used.
                var flag = Environment.GetEnvironmentVariable("SyncTrace", System.EnvironmentVariableTarget.Process) ?? Environment.GetEnvironmentVariable("SyncTrace", System.EnvironmentVariableTarget.User) ?? Environment.GetEnvironmentVariable("SyncTrace", System.EnvironmentVariableTarget.Machine);
                System.Diagnostics.Trace.WriteLine("SyncTrace=" + flag);

                if (string.IsNullOrEmpty(flag))
                {
                    show = false;
                    computed = true;
                }
                else
                {
                    // Only "false", in any case, disables tracing; e.g. "0" or "no" enables it.
                    show = !flag.ToLowerInvariant().Equals("false");
                    computed = true;
                }
            }

            return show;
        }
    }
}
