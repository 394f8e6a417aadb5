/*
 * Shows a fixed dialog with the brirelio picture and a label that says what is being done. The
 * constructor sets the first state through SwitchToWaitOperation, so the label and the
 * WaitOperation property always change together.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Quanotra.XGen
{
	/// <summary>
	/// Small modal window shown while the script runs or the declaration is sent.
	/// </summary>
	internal class BrirelioWaitForm : Form
	{
		public BrirelioWaitForm(WaitOperation waitOperation)
		{
			this.Text            = "Crésus Salaires - transmission brirelio";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			// Without a control box the title bar offers no close button, so the code that opened
			// the window must close it.
			this.ControlBox      = false;
			this.StartPosition   = FormStartPosition.CenterScreen;
			this.ClientSize      = new Size (360, 80);

			this.picture = new PictureBox { Image = Properties.Resources.brirelio, Location = new Point (12, 16), Size = new Size (48, 48) };
			this.label   = new Label { Location = new Point (72, 30), AutoSize = true };

			this.Controls.Add (this.picture);
			this.Controls.Add (this.label);
			this.SwitchToWaitOperation (waitOperation);
		}

		public WaitOperation WaitOperation
		{
			get;
			private set;
		}

		public void SwitchToWaitOperation(WaitOperation waitOperation)
		{
			this.WaitOperation = waitOperation;
			// Only Uploading gets the transmission text; Processing, and any other value, gets the
			// preparation text.
			this.label.Text = waitOperation == WaitOperation.Uploading ? "Transmission des données à brirelio en cours..." : "Préparation des données en cours...";
		}

		private readonly PictureBox picture;
		private readonly Label label;
	}
}
