using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Quanotra.Library.Forms
{
	public sealed class WaitFormSettings
	{
		public string Title { get; set; }
		public string Message { get; set; }
		public Image Image { get; set; }
	}

	/// <summary>
	/// A modal "please wait" window shown while an action runs on a worker thread; an exception
	/// of the action is thrown again on the caller's thread once the window is closed.
	/// </summary>
	public sealed class WaitForm : Form
	{
		private WaitForm(WaitFormSettings settings)
		{
			var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding (12), WrapContents = false };
			if (settings.Image != null)
			{
				layout.Controls.Add (new PictureBox { Image = settings.Image, SizeMode = PictureBoxSizeMode.AutoSize });
			}
			layout.Controls.Add (new Label { Text = settings.Message, AutoSize = true, Margin = new Padding (12) });
			this.Controls.Add (layout);

			this.Text = settings.Title;
			this.ClientSize = new Size (420, 100);
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
		}

		public static void ExecuteAsynchronously(IWin32Window owner, WaitFormSettings settings, Action action)
		{
			Exception error = null;

			using (var form = new WaitForm (settings))
			{
				form.Shown += (s, e) => new Thread (() =>
				{
					try
					{
						action ();
					}
					catch (Exception exception)
					{
						error = exception;
					}
					form.BeginInvoke (new Action (form.Close));
				}) { IsBackground = true }.Start ();

				form.ShowDialog (owner);
			}

			if (error != null)
			{
				throw new InvalidOperationException (error.Message, error);
			}
		}
	}
}
