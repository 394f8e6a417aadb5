using System;
using System.Diagnostics;
using System.Windows.Forms;

// Also compiled into 095 (BRIRELIO3), in its namespace and with its texts.
#if BRIRELIO3
namespace Quanotra.Brirelio3.Gui.UserControls
#else
namespace Quanotra.Brirelio.Gui.UserControls
#endif
{
	/// <summary>
	/// A link that opens its URL in the browser, with the date the link expires.
	/// </summary>
	public class HyperLinkUserControl : UserControl
	{
		public HyperLinkUserControl()
		{
			this.link = new LinkLabel { AutoSize = true };
			this.labelExpiry = new System.Windows.Forms.Label { AutoSize = true };
			this.link.LinkClicked += (sender, e) => Process.Start (this.Url);
			var layout = new FlowLayoutPanel { AutoSize = true, Dock = DockStyle.Fill, WrapContents = false };
			layout.Controls.Add (this.link);
			layout.Controls.Add (this.labelExpiry);
			this.Controls.Add (layout);
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
		}

		public string Url
		{
			get;
			set;
		}

		public string UrlText
		{
			get { return this.link.Text; }
			set { this.link.Text = value; }
		}

		public DateTime ExpiryDate
		{
			get { return this.expiryDate; }
			set
			{
				this.expiryDate = value;
				this.labelExpiry.Text = Resources.Texts.LinkValidUpTo + " " + value.ToString ("g");
			}
		}

		private readonly LinkLabel link;
		private readonly System.Windows.Forms.Label labelExpiry;
		private DateTime expiryDate;
	}
}
