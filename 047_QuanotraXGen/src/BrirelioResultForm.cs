/*
 * Shows a transmission report's status message in a label and its messages in a read-only text box
 * that scrolls vertically. Load fills both controls from the report. Until Load is called,
 * StatusText and MessagesText return the empty texts of the new controls.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Quanotra.Brirelio;

namespace Quanotra.XGen
{
	/// <summary>
	/// Shows the outcome of a transmission: the status line and the messages of each addressee.
	/// </summary>
	internal class BrirelioResultForm : Form
	{
		public BrirelioResultForm()
		{
			this.Text          = "Crésus Salaires - résultat de la transmission brirelio";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ClientSize    = new Size (560, 360);

			this.status   = new Label { Location = new Point (72, 16), Size = new Size (476, 40) };
			this.messages = new TextBox { Location = new Point (12, 68), Size = new Size (536, 244), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
			var ok        = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point (473, 324) };

			this.Controls.Add (new PictureBox { Image = Properties.Resources.brirelio, Location = new Point (12, 12), Size = new Size (48, 48) });
			this.Controls.Add (this.status);
			this.Controls.Add (this.messages);
			this.Controls.Add (ok);
			// The OK button is the accept button, so Enter closes the dialog with DialogResult.OK.
			this.AcceptButton = ok;
		}

		public string StatusText
		{
			get
			{
				return this.status.Text;
			}
		}

		public string MessagesText
		{
			get
			{
				return this.messages.Text;
			}
		}

		public void Load(TransmissionReport report)
		{
			this.status.Text   = report.BrirelioStatusMessage;
			// A multiline TextBox breaks lines on CRLF. For example, the messages "A" and "B"
			// become "A\r\nB" and show on two lines.
			this.messages.Text = string.Join ("\r\n", report.GetMessages ().ToArray ());
		}

		private readonly Label status;
		private readonly TextBox messages;
	}
}
