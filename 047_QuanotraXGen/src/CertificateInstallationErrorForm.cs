/*
 * Displays a fixed-size dialog holding only a French message. It says the brirelio certificates
 * could not be installed, so no data can be sent. Its single OK button is also the accept button,
 * so Enter closes it with DialogResult.OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Quanotra.XGen
{
	/// <summary>
	/// Tells the user that the brirelio certificates could not be installed, even elevated.
	/// </summary>
	internal class CertificateInstallationErrorForm : Form
	{
		public CertificateInstallationErrorForm()
		{
			this.Text            = "Crésus Salaires - certificats brirelio";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition   = FormStartPosition.CenterScreen;
			this.ClientSize      = new Size (420, 110);

			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point (333, 76) };

			this.Controls.Add (new Label { Text = "Les certificats nécessaires à la transmission brirelio n'ont pas pu être installés. Les données ne peuvent pas être transmises.", Location = new Point (12, 12), Size = new Size (396, 56) });
			this.Controls.Add (ok);
			this.AcceptButton = ok;
		}
	}
}
