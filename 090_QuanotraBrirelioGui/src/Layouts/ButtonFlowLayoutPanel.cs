using System;
using System.Windows.Forms;

namespace Quanotra.Brirelio.Gui.Layouts
{
	/// <summary>
	/// A row of buttons.
	/// </summary>
	public sealed class ButtonFlowLayoutPanel : FlowLayoutPanel
	{
		public ButtonFlowLayoutPanel()
		{
			this.Anchor = AnchorStyles.None;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.FlowDirection = FlowDirection.LeftToRight;
		}

		/// <summary>
		/// Without a click action the caller wires the button itself.
		/// </summary>
		public Button AddButton(string text, Action handleClick = null)
		{
			var button = new Button { AutoSize = true, Text = text };

			if (handleClick != null)
			{
				button.Click += (s, e) => handleClick ();
			}

			this.Controls.Add (button);
			return button;
		}
	}
}
