/*
 * Writes a trace line on construction and the elapsed milliseconds on Dispose, so a using block
 * around code measures it.
 */
using System;
using System.Diagnostics;

namespace Quanotra.Source.Diagnostics
{
	public sealed class TimeIt :
		IDisposable
	{
		public TimeIt(string what)
		{
			// A null label is traced as ?.
			this.what = what ?? "?";
			this.stopwatch = Stopwatch.StartNew ();

			Trace.WriteLine(string.Format(">>>> Measuring {0}", this.what));
		}

		public void Dispose ()
		{
			var delay = this.stopwatch.Elapsed;

			this.stopwatch.Stop ();

			Trace.WriteLine(string.Format("<<<< {0} lasts {1:0,0.00} [ms]", this.what, delay.TotalMilliseconds));
		}

		private readonly Stopwatch		stopwatch;
		private readonly string			what;
	}
}
