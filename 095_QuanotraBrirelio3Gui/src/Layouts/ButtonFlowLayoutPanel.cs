/*
 * Auto-sized panel with no dock or anchor that lays buttons out from left to right. AddButton
 * creates an auto-sized button, wires its Click to the given action without its sender or
 * arguments, appends it and returns it so the caller can configure it further.
 */
using System.Windows.Forms;


namespace Quanotra.Brirelio3.Gui.Layouts
{
	public sealed class ButtonFlowLayoutPanel : FlowLayoutPanel
	{
		public ButtonFlowLayoutPanel()
		{
			this.Anchor = AnchorStyles.None;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.Dock = DockStyle.None;
			this.FlowDirection = FlowDirection.LeftToRight;
		}


		public Button AddButton(string text, System.Action handleClick)
		{
			Button button = new Button()
			{
				AutoSize = true,
				Text = text,
			};

			button.Click += (s, e) => handleClick();

			this.Controls.Add(button);

			return button;
		}
	}
}
