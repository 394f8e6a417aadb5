using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Quanotra.Brirelio;

namespace Quanotra.XGen
{
	/// <summary>
	/// Offers to complete a transmission: the HTML report of the last upload lists the completion
	/// link of each addressee and opens in the browser.
	/// </summary>
	internal class BrirelioCompletionForm : Form
	{
		public BrirelioCompletionForm()
		{
			this.Text          = "Crésus Salaires - complément brirelio";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ClientSize    = new Size (460, 130);

			this.label  = new Label { Location = new Point (72, 16), Size = new Size (376, 60) };
			var open    = new Button { Text = "Ouvrir", Location = new Point (292, 92) };
			var close   = new Button { Text = "Fermer", DialogResult = DialogResult.Cancel, Location = new Point (373, 92) };

			open.Click += (sender, e) => Process.Start (this.HtmlPath);

			this.Controls.Add (new PictureBox { Image = Properties.Resources.brirelio, Location = new Point (12, 12), Size = new Size (48, 48) });
			this.Controls.Add (this.label);
			this.Controls.Add (open);
			this.Controls.Add (close);
			this.CancelButton = close;
		}

		public string HtmlPath
		{
			get;
			private set;
		}

		/// <summary>
		/// Writes the report's HTML to a temporary file named after the request.
		/// </summary>
		public void Load(TransmissionReport report)
		{
			this.HtmlPath = Path.Combine (Path.GetTempPath (), "brirelio " + report.RequestId.Replace (':', '-') + ".htm");
			File.WriteAllText (this.HtmlPath, report.Html, Encoding.UTF8);
			this.label.Text = string.Format ("Transmission du {0} {1}. Le rapport contient les liens pour compléter la déclaration auprès de chaque destinataire.", report.SendDate.ToShortDateString (), report.SendDate.ToShortTimeString ());
		}

		private readonly Label label;
	}
}
