/*
 * Catches failures from GUI actions, writes a report of the whole inner-exception chain to the
 * shared log and to a file in the temp directory, then shows the user a notification grid or a
 * message box. ExecuteAsynchronouslyLogAndWarn wraps the work in a WaitForm call and hands it to
 * ExecuteLogAndWarn, whose catch passes the exception to LogAndWarn. Logging is tried before
 * warning, and a logging failure is ignored so that the warning still appears. LogFailedCheck
 * reuses the same report layout for a failed check, adds its request and response data, and passes
 * the text to the case manager.
 */
using Quanotra.Brirelio3.Engine;
using Quanotra.Brirelio3.Engine.Case;
using Quanotra.Brirelio3.Engine.Check;
using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.Gui.Forms;
using Quanotra.Brirelio3.Gui.Resources;
using Quanotra.Brirelio3.ToolBox;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;


namespace Quanotra.Brirelio3.Gui
{
	/// <summary>
	/// Routes a failure to the log, then to the user: a grid of notifications when a
	/// BrirelioException is found, a message box otherwise.
	/// </summary>
	public static class ErrorManager
	{
		public static void ExecuteAsynchronouslyLogAndWarn(IWin32Window ownerWindow, Action asynchronousAction, WaitFormOperation waitOperation)
		{
			// The WaitForm call runs inside the try of ExecuteLogAndWarn, so any exception that
			// escapes it on this thread is logged and shown like a synchronous one.
			Action waitAction = () => WaitForm.ExecuteAsynchronously(ownerWindow, waitOperation, asynchronousAction);
			ErrorManager.ExecuteLogAndWarn(ownerWindow, waitAction);
		}


		public static void ExecuteLogAndWarn(IWin32Window ownerWindow, Action action)
		{
			try
			{
				action();
			}
			catch (Exception exception)
			{
				ErrorManager.LogAndWarn(ownerWindow, exception);
			}
		}


		public static void LogAndWarn(IWin32Window ownerWindow, Exception exception)
		{
			// If the log file cannot be written, that exception is discarded, and the user is
			// still warned about the original exception rather than the logging error.
			try
			{
				ErrorManager.Log(exception);
			}
			catch
			{
			}
			
			ErrorManager.Warn(ownerWindow, exception);
		}


		private static void Warn(IWin32Window ownerWindow, Exception exception)
		{
			// The whole inner-exception chain is searched, so a BrirelioException wrapped by
			// another exception still gets the grid.
			BrirelioException brirelioException = ErrorManager.GetBrirelioException(exception);

			if (brirelioException != null)
			{
				// Returning here keeps a BrirelioException from also raising the generic message
				// box.
				ErrorManager.WarnSalaryDeclarationFault(ownerWindow, brirelioException);
				return;
			}

			ErrorManager.WarnException(ownerWindow, exception);
		}


		private static BrirelioException GetBrirelioException(Exception exception)
		{
			BrirelioException brirelioException = exception as BrirelioException;

			// Recurses outward to inward; yields null when no exception in the chain is a
			// BrirelioException.
			if ((brirelioException == null) && (exception.InnerException != null))
			{
				brirelioException = ErrorManager.GetBrirelioException(exception.InnerException);
			}

			return brirelioException;
		}


		private static void WarnSalaryDeclarationFault(IWin32Window ownerWindow, BrirelioException brirelioException)
		{
			// The form is disposed when the dialog closes; with a null owner it is shown without a
			// parent window.
			using (Form form = new ErrorGridViewForm(brirelioException))
			{
				if (ownerWindow == null)
				{
					form.ShowDialog();
				}
				else
				{
					form.ShowDialog(ownerWindow);
				}
			}
		}


		private static void WarnException(IWin32Window ownerWindow, Exception exception)
		{
			// Only the outermost exception's Message reaches the user; inner exceptions appear
			// only in the log.
			string message = Texts.ErrorOccured + " " + exception.Message;
			string title = Texts.WindowTitle;

			if (ownerWindow == null)
			{
				MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				MessageBox.Show(ownerWindow, message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}


		public static void LogFailedCheck(BrirelioCaseManager manager, AbstractCheck check)
		{
			// A check with no Error logs nothing and writes nothing to the manager.
			if (check.Error != null)
			{
				// The report is the environment and exception block from GetLogMessage, followed
				// by the request and then the response data, each under a dashed separator.
				string failure = ErrorManager.GetLogMessage(DateTime.Now, check.Error) + "\n";
				failure += "----------------------------------------------------------------------\n";
				failure += "Request data:\n";
				failure += check.RequestData + "\n";
				failure += "----------------------------------------------------------------------\n";
				failure += "Response data:\n";
				failure += check.ResponseData + "\n";
				Quanotra.Brirelio3.ToolBox.Log.Instance.Write (() => "Check failure:\n" + failure);
				manager.WriteFailure(failure);
			}
		}


		/// <summary>
		/// Returns the report text; exceptions from writing the file propagate to the caller, and
		/// LogAndWarn catches them.
		/// </summary>
		public static string Log(Exception exception)
		{
			DateTime now = DateTime.Now;
			string message = GetLogMessage(now, exception);
			string path = ErrorManager.GetLogPath(now);

			Quanotra.Brirelio3.ToolBox.Log.Instance.Write (() => "Error:\n" + message);

			// File.WriteAllText replaces any file of the same name, and the text is written in
			// Windows-1252 rather than the method's default encoding.
			System.IO.File.WriteAllText(path, message, Encoding.GetEncoding("Windows-1252"));

			return message;
		}

		
		private static string GetLogPath(DateTime d)
		{
			// The year is padded to four digits and the other parts to two, so file names sort in
			// time order.
			string name = "cresus-brirelio-crash {0:0000}-{1:00}-{2:00} {3:00}-{4:00}-{5:00}.log";
			string fileName = string.Format(name, d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second);
			var directoryPath = ErrorManager.GetTempPath();
			string path = System.IO.Path.Combine(directoryPath, fileName);
			return path;
		}
		

		public static string GetLogMessage(DateTime date, Exception exception)
		{
			StringBuilder message = new StringBuilder();

			// Short date and time strings follow the current culture, so the report's date format
			// varies by machine.
			string currentDate = date.ToShortDateString() + " - " + date.ToShortTimeString();
			string currentOS = Environment.OSVersion.VersionString;
			string currentUserName = Environment.UserName;
			// Threads that were never given a name are reported as "<unknown>".
			string currentThread = Thread.CurrentThread.Name ?? "<unknown>";

			message.AppendLine("Date      : " + currentDate);
			message.AppendLine("Windows   : " + currentOS);
			message.AppendLine("User      : " + currentUserName);
			message.AppendLine("Thread    : " + currentThread);

			// Walks from the outermost exception inward, adding one block per exception.
			for (var current = exception; current != null; current = current.InnerException)
			{
				ErrorManager.AppendException(message, current);
			}

			return message.ToString();
		}


		private static void AppendException(StringBuilder message, Exception exception)
		{
			message.AppendLine("----------------------------------------------------------------------");
			message.AppendLine(exception.Message);

			BrirelioException brirelioException = exception as BrirelioException;

			if (brirelioException != null)
			{
				// For a BrirelioException, its fault code and its notifications are added between
				// the message and the stack trace.
				message.AppendLine(brirelioException.Code.ToString());

				ErrorManager.AppendNotifications(message, "Information", brirelioException.Informations);
				ErrorManager.AppendNotifications(message, "Warning", brirelioException.Warnings);
				ErrorManager.AppendNotifications(message, "Error", brirelioException.Errors);
			}

			message.AppendLine("----------------------------------------------------------------------");
			message.AppendLine(exception.Source);
			message.AppendLine(exception.StackTrace);
		}


		private static void AppendNotifications(StringBuilder message, string header, IEnumerable<Notification> notifications)
		{
			// A null notification list is skipped; each notification becomes one tab-separated
			// line of header, level, code and description.
			if (notifications != null)
			{
				foreach (var notification in notifications)
				{
					string level = notification.Level.ToString();
					string code = notification.Code;
					string description = notification.Description;

					message.AppendLine(header + ":\t" + level + "\t" + code + "\t" + description);
				}
			}
		}

		[DllImport("kernel32.dll")]
        static extern uint GetTempPath(uint nBufferLength, [Out] StringBuilder lpBuffer);

		static string GetTempPath()
		{
			// Under Mono the managed Path.GetTempPath is used; otherwise kernel32 GetTempPath
			// fills a 2000-character buffer.
			if (!Tools.IsMono())
			{
				uint size = 2000;
				StringBuilder builder = new StringBuilder((int)size);
				GetTempPath(size, builder);
				return builder.ToString();
			}
			else
			{
				return System.IO.Path.GetTempPath();
			}
		}
	}
}
