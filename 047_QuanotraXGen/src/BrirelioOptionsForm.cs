/*
 * Builds a dialog that lists each logged brirelio transmission as a date, a time and a status
 * line, and reports whether the user asked for a completion. The list is filled once, in the
 * constructor, from TransmissionReport.LoadReports, and only when a log path exists. Callers show
 * the dialog and then read CompletionRequested and TransmissionCount.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Quanotra.Brirelio;
using Quanotra.XGen.Commands;

namespace Quanotra.XGen
{
	/// <summary>
	/// Lists the transmissions found in the data log folder and lets the user ask for the
	/// completion of the last one.
	/// </summary>
	internal class BrirelioOptionsForm : Form
	{
		public BrirelioOptionsForm()
		{
			this.Text          = "Crésus Salaires - options brirelio";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ClientSize    = new Size (460, 260);

			this.list      = new ListBox { Location = new Point (12, 36), Size = new Size (436, 170) };
			this.complete  = new Button { Text = "Compléter...", Location = new Point (12, 220), Width = 100 };
			var close      = new Button { Text = "Fermer", DialogResult = DialogResult.Cancel, Location = new Point (373, 220) };

			this.complete.Click += (sender, e) =>
			{
				// The flag is set before Close, so it already holds when the modal call returns to
				// the caller.
				this.CompletionRequested = true;
				this.Close ();
			};

			if (BrirelioOption3Command.HasBrirelioLogPath)
			{
				foreach (var report in TransmissionReport.LoadReports (BrirelioOption3Command.BrirelioLogPath, false))
				{
					this.list.Items.Add (string.Format ("{0} {1}  {2}", report.SendDate.ToShortDateString (), report.SendDate.ToShortTimeString (), report.BrirelioStatusMessage));
				}
			}

			// With no log path, or with a log that yields no reports, the list stays empty and
			// Compléter stays disabled.
			this.complete.Enabled = this.list.Items.Count > 0;

			this.Controls.Add (new Label { Text = "Transmissions brirelio :", Location = new Point (12, 12), AutoSize = true });
			this.Controls.Add (this.list);
			this.Controls.Add (this.complete);
			this.Controls.Add (close);
			this.CancelButton = close;
		}

		public bool CompletionRequested
		{
			get;
			private set;
		}

		public int TransmissionCount
		{
			get
			{
				return this.list.Items.Count;
			}
		}

		private readonly ListBox list;
		private readonly Button complete;
	}
}
