using System.Windows.Forms;

namespace Quanotra.Brirelio.Gui
{
	public static class ErrorProviderExtensions
	{
		/// <summary>
		/// Shows the error icon with its text beside the control, or clears it for an empty text.
		/// </summary>
		public static void SetErrorEx(this ErrorProvider provider, Control control, string text)
		{
			provider.SetIconAlignment (control, ErrorIconAlignment.MiddleRight);
			provider.SetError (control, text ?? string.Empty);
		}

		public static void Update(this ErrorProvider provider, Control control, bool isError, string text)
		{
			provider.SetErrorEx (control, isError ? text : string.Empty);
		}
	}
}
