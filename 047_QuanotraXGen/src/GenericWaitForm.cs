using System.Drawing;
using System.Windows.Forms;

namespace Quanotra.XGen
{
	/// <summary>
	/// The wait window of the generic-dialog mode, without any brirelio mark.
	/// </summary>
	internal class GenericWaitForm : Form
	{
		public GenericWaitForm()
		{
			this.Text            = "XGen";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ControlBox      = false;
			this.StartPosition   = FormStartPosition.CenterScreen;
			this.ClientSize      = new Size (300, 60);
			this.Controls.Add (new Label { Text = "Veuillez patienter...", Location = new Point (12, 22), AutoSize = true });
		}
	}
}
