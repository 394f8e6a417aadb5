using System;
using System.IO;

namespace Quanotra.Diagnostics
{
	/// <summary>
	/// Program log: writes nothing until <see cref="Enable"/> opens a log file; the messages are
	/// built only when a file is open.
	/// </summary>
	public sealed class Log
	{
		private Log()
		{
		}

		public static Log Instance
		{
			get;
		} = new Log ();

		/// <summary>
		/// Appends to <paramref name="path"/> until the returned session is disposed.
		/// </summary>
		public static IDisposable Enable(string path)
		{
			var writer = new StreamWriter (path, append: true) { AutoFlush = true };
			Log.Instance.writer = writer;
			return new Session (writer);
		}

		public void Write(Func<string> message)
		{
			this.WriteLine (() => string.Format ("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, message ()));
		}

		public void WriteHeader(Func<string> message)
		{
			this.WriteLine (() => string.Format ("===== {0:yyyy-MM-dd HH:mm:ss.fff} {1} =====", DateTime.Now, message ()));
		}

		private void WriteLine(Func<string> line)
		{
			lock (this.exclusion)
			{
				if (this.writer != null)
				{
					this.writer.WriteLine (line ());
				}
			}
		}

		private sealed class Session : IDisposable
		{
			public Session(StreamWriter writer)
			{
				this.writer = writer;
			}

			public void Dispose()
			{
				lock (Log.Instance.exclusion)
				{
					if (Log.Instance.writer == this.writer)
					{
						Log.Instance.writer = null;
					}
					this.writer.Dispose ();
				}
			}

			private readonly StreamWriter writer;
		}

		private readonly object exclusion = new object ();
		private StreamWriter writer;
	}
}
