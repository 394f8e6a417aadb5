/*
 * Lays out added user controls two per row by placing a flow break after every second control.
 * Labeled values and hyperlinks are wrapped in their own user controls, appended through a single
 * helper and returned to the caller for further setup. The panel fills its parent and grows or
 * shrinks to fit its contents.
 */
using System.Windows.Forms;
using Quanotra.Brirelio.Gui.UserControls;
using Quanotra.Brirelio.Model;

namespace Quanotra.Brirelio.Gui.Layouts
{
	public sealed class TwoColumnFlowLayoutPanel : FlowLayoutPanel
	{
		public TwoColumnFlowLayoutPanel()
		{
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.FlowDirection = FlowDirection.LeftToRight;
			this.Dock = DockStyle.Fill;
			this.WrapContents = true;
			this.Margin = new Padding(0,0,0,0);
		}

		public LabeledValueUserControl AddLabeledValue(string label, string value)
		{
			var userControl = new LabeledValueUserControl()
			{
				Label = label,
				Value = value
			};

			this.AddUserControl (userControl);
			
			return userControl;
		}

		/// <summary>
		/// Returns null and adds nothing when the completion info has no URI; otherwise the link
		/// shows the absolute URI together with the completion's expiry date.
		/// </summary>
		public HyperLinkUserControl AddHyperLink(string text, ICompletionLoginInformation completionLoginInfo)
		{
			var uri = completionLoginInfo.GetCompletionUri();

			if (uri != null)
			{
				var url = uri.AbsoluteUri;
				var expiryDate = completionLoginInfo.Completion.ExpiryDate;
				
				var userControl = new HyperLinkUserControl()
				{
					Url = url,
					ExpiryDate = expiryDate,
					UrlText = text
				};

				this.AddUserControl (userControl);

				return userControl;
			}
			
			return null;
		}

		/// <summary>
		/// The parity test counts every child of the panel. Example: the first control makes Count
		/// 1, so there is no break; the second makes it 2, so it gets a break and the third control
		/// starts a new row.
		/// </summary>
		private void AddUserControl(UserControl userControl)
		{
			this.Controls.Add (userControl);

			// Every second control must follow a line-break, so that we get two columns.
			if (this.Controls.Count % 2 == 0)
			{
				this.SetFlowBreak (userControl, true);
			}
		}
	}
}
