namespace Quanotra.XGen
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Text;

	/// <summary>
	/// Runs a script: args[0] is its path; the options become data items of the same names.
	/// Errors are written to the error console and make Execute return false.
	/// </summary>
	public static class Engine
	{
		public static bool IsSilent
		{
			get;
			set;
		}

		public static bool IsOffline
		{
			get;
			set;
		}

		public static bool Execute(string[] args, Dictionary<string, string> options)
		{
			try
			{
				var provider = new DataProvider ();

				foreach (var option in options)
				{
					provider.Items[option.Key] = new DataItem (option.Value) { Name = option.Key };
				}

				var parser = new ScriptParser (ScriptSource.Load (Path.GetFullPath (args[0]), Encoding.UTF8), provider);
				parser.Run ();

				return true;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine ("ERROR: {0}", e.Message);
				return false;
			}
		}

		/// <summary>
		/// The callback runs before each executed command of that name, e.g. "brirelio upload".
		/// </summary>
		public static void RegisterCommandCallback(string commandName, EventHandler callback)
		{
			Engine.commandCallbacks[commandName] = callback;
		}

		/// <summary>
		/// The callback gets true when a web exchange starts and false when it ends.
		/// </summary>
		public static void DefineWebActivityCallback(Action<bool> callback)
		{
			Engine.webActivityCallback = callback;
		}

		public static IDisposable NotifyWebActivity()
		{
			Engine.webActivityCallback?.Invoke (true);
			return new WebActivity ();
		}

		public static IEnumerable<Process> FindProcesses(string name)
		{
			return Process.GetProcessesByName (name);
		}

		internal static void NotifyCommand(string commandName)
		{
			if (Engine.commandCallbacks.TryGetValue (commandName, out var callback))
			{
				callback (null, EventArgs.Empty);
			}
		}

		private sealed class WebActivity : IDisposable
		{
			public void Dispose()
			{
				Engine.webActivityCallback?.Invoke (false);
			}
		}

		private static readonly Dictionary<string, EventHandler> commandCallbacks = new Dictionary<string, EventHandler> ();
		private static Action<bool> webActivityCallback;
	}
}
