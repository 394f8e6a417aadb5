/*
 * Times a delegate with a Stopwatch and reports the elapsed milliseconds under a tag, either to
 * the console or to a file. WriteAllText replaces the file on each call, so it holds only the
 * latest timing. If the delegate throws, nothing is reported.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Quanotra.Banking.Base.Extensions
{
    public static class ProfilingExtensions
    {
        public static object Profile(this Func<object> action, string tag, string filePath = null)
        {
            var watch = new Stopwatch();
            watch.Start();
            object result = action();
            watch.Stop();
            var message = string.Format(CultureInfo.InvariantCulture, "Elapsed time for function {0} : {1}ms", tag, watch.ElapsedMilliseconds);
            if (filePath != null)
            {
                File.WriteAllText(filePath, message);
                return result;
            }
            Console.WriteLine(message);
            return result;
        }
    }
}
