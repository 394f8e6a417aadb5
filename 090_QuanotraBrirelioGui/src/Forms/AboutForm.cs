/*
 * A fixed-size dialog showing the window title and the executing assembly's version, closed by its
 * OK button.
 */
using System.Reflection;
using System.Windows.Forms;
using Quanotra.Brirelio.Gui.Resources;

namespace Quanotra.Brirelio.Gui.Forms
{
	/// <summary>
	/// The program's name and version.
	/// </summary>
	public class AboutForm : Form
	{
		public AboutForm()
		{
			// This is the version of the assembly that holds this form, read when the form is
			// constructed.
			var version = Assembly.GetExecutingAssembly ().GetName ().Version;
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };

			this.Controls.Add (new Label { Text = Texts.WindowTitle + "\n" + version, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
			this.Controls.Add (ok);
			// The OK button's DialogResult closes the dialog, whether the button is clicked or
			// Enter is pressed.
			this.AcceptButton = ok;
			this.Text = Texts.WindowTitle;
			this.ClientSize = new System.Drawing.Size (300, 120);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
		}
	}
}
