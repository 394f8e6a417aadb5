/*
 * Wraps the library wait form for this application: it picks a localized message for the kind of
 * operation, adds the application title and image, and hands the action to the library to run
 * while the form is shown.
 */
using Quanotra.Brirelio.Gui.Properties;
using Quanotra.Library.Forms;
using System;

namespace Quanotra.Brirelio.Gui.Forms
{
	/// <summary>
	/// This WinForms class shows a wait form while performing a task.
	/// </summary>
	public class WaitForm
	{
		private static string GetText(WaitFormOperation operation)
		{
			string text = Quanotra.Brirelio.Gui.Resources.Texts.PleaseWait + " ";

			// The message is the "please wait" text, a space, then the operation text; a value not
			// listed here throws NotImplementedException.
			switch (operation)
			{
				case WaitFormOperation.Uploading:
					text += Brirelio.Gui.Resources.Texts.SendingData;
					break;
				case WaitFormOperation.Downloading:
					text += Quanotra.Brirelio.Gui.Resources.Texts.ReceivingData;
					break;
				case WaitFormOperation.Processing:
					text += Quanotra.Brirelio.Gui.Resources.Texts.ProcessingData;
					break;
				default:
					throw new NotImplementedException ();
			}

			return text;
		}


		internal static void ExecuteAsynchronously(System.Windows.Forms.IWin32Window owner, WaitFormOperation operation, Action action)
		{
			var settings = new WaitFormSettings
			{
				Title = Quanotra.Brirelio.Gui.Resources.Texts.WaitFormTitle,
				Message = WaitForm.GetText (operation),
				Image = Quanotra.Brirelio.Gui.Properties.Resources.brirelio,
			};

			Quanotra.Library.Forms.WaitForm.ExecuteAsynchronously (owner, settings, action);
		}
	}
}
