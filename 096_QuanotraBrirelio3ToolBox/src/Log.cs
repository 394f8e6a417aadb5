using System;
using System.IO;

namespace Quanotra.Brirelio3.ToolBox
{
	/// <summary>
	/// Appends time-stamped lines to brirelio3.log in the temp folder; the text is built only when
	/// written, and a log that cannot be written never stops the caller.
	/// </summary>
	public sealed class Log
	{
		public static readonly Log Instance = new Log(Path.Combine(Path.GetTempPath(), "brirelio3.log"));

		public Log(string path)
		{
			this.path = path;
		}

		public void Write(Func<string> message)
		{
			this.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message() + Environment.NewLine);
		}

		public void WriteHeader(Func<string> message)
		{
			var line = new string('=', 70) + Environment.NewLine;
			this.Append(line + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message() + Environment.NewLine + line);
		}

		private void Append(string text)
		{
			lock (this.path)
			{
				try
				{
					File.AppendAllText(this.path, text);
				}
				catch (IOException)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}
			}
		}

		private readonly string path;
	}

	/// <summary>
	/// Bulk data traces (the full and split request data), written to the same log.
	/// </summary>
	public static class LogBuffer
	{
		public static void WriteLine(Func<string> message)
		{
			Log.Instance.Write(message);
		}
	}
}
