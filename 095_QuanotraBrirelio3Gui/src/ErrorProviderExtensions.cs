using Quanotra.Brirelio3.ToolBox;
using System.Windows.Forms;


namespace Quanotra.Brirelio3.Gui
{
	static class ErrorProviderExtensions
	{
		/// <summary>
		/// An empty string removes the error icon from the text box.
		/// </summary>
		public static void Update(this ErrorProvider errorProvider, TextBox textBox, bool error, string message)
		{
			if (Tools.IsMono())
			{
				// By default, setting error to nonempty string will display nothing and never hide anything.
				// In effect, nothing gets displayed, so simply avoid doing anything.
				return;
			}

			if (error)
			{
				errorProvider.SetError (textBox, message);
			}
			else
			{
				errorProvider.SetError (textBox, "");
			}
		}
	}
}
