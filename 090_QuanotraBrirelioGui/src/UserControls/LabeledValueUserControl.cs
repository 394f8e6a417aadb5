using System.Windows.Forms;

// Also compiled into 095 (BRIRELIO3), in its namespace.
#if BRIRELIO3
namespace Quanotra.Brirelio3.Gui.UserControls
#else
namespace Quanotra.Brirelio.Gui.UserControls
#endif
{
	/// <summary>
	/// A caption and its value side by side.
	/// </summary>
	public class LabeledValueUserControl : UserControl
	{
		public LabeledValueUserControl()
		{
			this.labelCaption = new System.Windows.Forms.Label { AutoSize = true, MinimumSize = new System.Drawing.Size (180, 0) };
			this.labelValue = new System.Windows.Forms.Label { AutoSize = true };
			var layout = new FlowLayoutPanel { AutoSize = true, Dock = DockStyle.Fill, WrapContents = false };
			layout.Controls.Add (this.labelCaption);
			layout.Controls.Add (this.labelValue);
			this.Controls.Add (layout);
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		}

		public string Label
		{
			get { return this.labelCaption.Text; }
			set { this.labelCaption.Text = value; }
		}

		public string Value
		{
			get { return this.labelValue.Text; }
			set { this.labelValue.Text = value; }
		}

		private readonly System.Windows.Forms.Label labelCaption;
		private readonly System.Windows.Forms.Label labelValue;
	}
}
