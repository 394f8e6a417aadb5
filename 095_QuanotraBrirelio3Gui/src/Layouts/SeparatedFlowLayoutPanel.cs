/*
 * Stacks sub-panels in a flow layout, creating each one itself and inserting a thin line label
 * between consecutive ones. Both public add methods go through the generic helper, which adds a
 * separator only when the panel already has children, so the first sub-panel has nothing above it.
 */
using System.Windows.Forms;

namespace Quanotra.Brirelio3.Gui.Layouts
{
    public sealed class SeparatedFlowLayoutPanel : FlowLayoutPanel
    {
        public SeparatedFlowLayoutPanel()
            : base()
        { }

        public TwoColumnFlowLayoutPanel AddTwoColumnFlowLayout()
        {
            return AddUserControl<TwoColumnFlowLayoutPanel>();
        }

        public ButtonFlowLayoutPanel AddButtonFlowLayout()
        {
            return AddUserControl<ButtonFlowLayoutPanel>();
        }

        private T AddUserControl<T>() where T : Control, new()
        {
            // Any existing child, including an earlier separator, triggers the line; calling twice
            // therefore gives sub-panel, line, sub-panel.
            if (this.Controls.Count > 0)
            {
                AddVerticalSeparator();
            }

            var newControl = new T();

            this.Controls.Add(newControl);
            return newControl;
        }

        private void AddVerticalSeparator()
        {
            // AutoSize off keeps the fixed 2-pixel height, and with the Fixed3D border the empty
            // label draws as a sunken line with 5 pixels above and below.
            var separator = new Label()
                            {
                                Anchor = AnchorStyles.Left | AnchorStyles.Right,
                                AutoSize = false,
                                BorderStyle = BorderStyle.Fixed3D,
                                Height = 2,
                                Margin = new Padding(0, 5, 0, 5),
                                Text = null
                            };
            this.Controls.Add(separator);
        }
    }
}
