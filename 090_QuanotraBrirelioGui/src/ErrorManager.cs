/*
 * Runs GUI actions under a catch that logs and shows any exception.
 * ExecuteAsynchronouslyLogAndWarn runs the action behind a wait form inside ExecuteLogAndWarn,
 * which passes any failure to LogAndWarn. LogAndWarn writes a crash file through Log and then
 * shows a message box. LogFailedCheck records failed checks in the log and in the manager's
 * failure record instead, and GetLogMessage builds the text that both use.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Quanotra.Brirelio.Engine.Case;
using Quanotra.Brirelio.Engine.Check;
using Quanotra.Brirelio.Gui.Forms;
using Quanotra.Brirelio.Gui.Resources;
using Quanotra.Diagnostics;

namespace Quanotra.Brirelio.Gui
{
	/// <summary>
	/// Runs the screens' actions, logs what fails (log and a crash file in the temporary folder)
	/// and tells the user.
	/// </summary>
	public static class ErrorManager
	{
		public static void ExecuteAsynchronouslyLogAndWarn(IWin32Window ownerWindow, Action asynchronousAction, WaitFormOperation waitOperation)
		{
			ErrorManager.ExecuteLogAndWarn (ownerWindow, () => WaitForm.ExecuteAsynchronously (ownerWindow, waitOperation, asynchronousAction));
		}

		/// <summary>
		/// Every exception is caught and reported and none reaches the caller, so the caller cannot
		/// tell afterwards whether the action failed.
		/// </summary>
		public static void ExecuteLogAndWarn(IWin32Window ownerWindow, Action action)
		{
			try
			{
				action ();
			}
			catch (Exception exception)
			{
				ErrorManager.LogAndWarn (ownerWindow, exception);
			}
		}

		/// <summary>
		/// Logging runs first, and any exception it raises is swallowed so that the message box
		/// still appears.
		/// </summary>
		public static void LogAndWarn(IWin32Window ownerWindow, Exception exception)
		{
			try
			{
				ErrorManager.Log (exception);
			}
			catch
			{
				// The user is warned even when the crash file cannot be written.
			}

			var message = Texts.ErrorOccured + " " + exception.Message;
			// Without an owner window, the message box is shown unowned.
			if (ownerWindow == null)
			{
				MessageBox.Show (message, Texts.WindowTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				MessageBox.Show (ownerWindow, message, Texts.WindowTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// A check that failed leaves its error, request and response in the log and in the
		/// manager's failure record.
		/// </summary>
		public static void LogFailedCheck(BrirelioCaseManager manager, AbstractCheck check)
		{
			// A check with no Error records nothing, even when it did not succeed.
			if (check.Error != null)
			{
				var failure = new StringBuilder ();
				failure.AppendLine (ErrorManager.GetLogMessage (DateTime.Now, check.Error));
				failure.AppendLine ("Request data:");
				failure.AppendLine (check.Request == null ? "" : check.Request.ToString ());
				failure.AppendLine ("Response data:");
				failure.AppendLine (check.Response == null ? "" : check.Response.ToString ());

				Quanotra.Diagnostics.Log.Instance.Write (() => "Check failure:\n" + failure);
				manager.WriteFailure (failure.ToString ());
			}
		}

		/// <summary>
		/// Writes the crash file and returns its text.
		/// </summary>
		public static string Log(Exception exception)
		{
			var now = DateTime.Now;
			var message = ErrorManager.GetLogMessage (now, exception);
			// The name carries the local time to the second, so two crashes in the same second
			// write to the same file, and the later one replaces the earlier.
			var fileName = string.Format ("brirelio-crash {0:yyyy-MM-dd HH-mm-ss}.log", now);

			Quanotra.Diagnostics.Log.Instance.Write (() => "Error:\n" + message);
			// If the crash file cannot be written, the exception propagates to the caller after
			// the log entry has been written.
			File.WriteAllText (Path.Combine (Path.GetTempPath (), fileName), message, Encoding.UTF8);
			return message;
		}

		public static string GetLogMessage(DateTime date, Exception exception)
		{
			var message = new StringBuilder ();
			message.AppendLine ("Date      : " + date.ToShortDateString () + " - " + date.ToShortTimeString ());
			message.AppendLine ("System    : " + Environment.OSVersion.VersionString);
			message.AppendLine ("User      : " + Environment.UserName);
			message.AppendLine ("Thread    : " + (Thread.CurrentThread.Name ?? "<unknown>"));

			// Walks the inner exception chain, outermost first, and adds one block per exception.
			for (var current = exception; current != null; current = current.InnerException)
			{
				message.AppendLine ();
				message.AppendLine ("Exception : " + current.GetType ().FullName);
				message.AppendLine ("Message   : " + current.Message);
				message.AppendLine ("Stack     :");
				message.AppendLine (current.StackTrace);
			}

			return message.ToString ();
		}
	}
}
