/*
 * Offers buttons that open the ping and interoperability check dialogs for the given manager, plus
 * an OK button that closes this form. Each check dialog is created on click and disposed once it
 * closes.
 */
using System.Windows.Forms;
using Quanotra.Brirelio.Engine.Case;
using Quanotra.Brirelio.Gui.Resources;

namespace Quanotra.Brirelio.Gui.Forms
{
	/// <summary>
	/// The connection checks: ping and interoperability.
	/// </summary>
	public class AdvancedForm : Form
	{
		public AdvancedForm(BrirelioCaseManager manager)
		{
			this.manager = manager;

			var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding (12) };
			layout.Controls.Add (AdvancedForm.Button ("Ping", () => this.ShowCheck (new PingCheckForm (this.manager))));
			layout.Controls.Add (AdvancedForm.Button ("Interoperability", () => this.ShowCheck (new InteroperabilityCheckForm (this.manager))));
			var close = AdvancedForm.Button ("OK", this.Close);
			layout.Controls.Add (close);
			this.Controls.Add (layout);

			// Escape triggers the same button, so it also closes the form.
			this.CancelButton = close;
			this.Text = Texts.WindowTitle;
			this.ClientSize = new System.Drawing.Size (260, 140);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
		}

		/// <summary>
		/// Turns the action into a Click handler on an auto-sized button.
		/// </summary>
		private static Button Button(string text, System.Action click)
		{
			var button = new Button { Text = text, AutoSize = true };
			button.Click += (s, e) => click ();
			return button;
		}

		/// <summary>
		/// Takes ownership of the form: it is shown modally over this form and disposed when the
		/// dialog closes.
		/// </summary>
		private void ShowCheck(Form form)
		{
			using (form)
			{
				form.ShowDialog (this);
			}
		}

		private readonly BrirelioCaseManager manager;
	}
}
