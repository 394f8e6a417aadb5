/*
 * Lays out labelled entries in pairs. The panel is a wrapping left-to-right flow that sizes to its
 * content and fills its parent. Both public add methods build a control from their arguments and
 * pass it to the private helper, which sets a flow break on every second child so each row holds
 * two.
 */
using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.Gui.UserControls;
using System.Windows.Forms;

namespace Quanotra.Brirelio3.Gui.Layouts
{
    public sealed class TwoColumnFlowLayoutPanel : FlowLayoutPanel
    {
        public TwoColumnFlowLayoutPanel()
            : base()
        {
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.FlowDirection = FlowDirection.LeftToRight;
            this.Dock = DockStyle.Fill;
            this.WrapContents = true;
            this.Margin = new Padding(0, 0, 0, 0);
        }

        public LabeledValueUserControl AddLabeledValue(string label, string value)
        {
            var userControl = new LabeledValueUserControl() { Label = label, Value = value };
            AddUserControl(userControl);

            return userControl;
        }

        public HyperLinkUserControl AddHyperLink(string text, LoginData loginData)
        {
            // loginData is dereferenced right away, so a null argument throws before anything is
            // added.
            var url = loginData.GetFullUri().AbsoluteUri;
            var expiry = loginData.ExpiryDate;
            var userControl = new HyperLinkUserControl() { Url = url, ExpiryDate = expiry, UrlText = text};
            AddUserControl(userControl);

            return userControl;
        }

        private void AddUserControl(UserControl userControl)
        {
            this.Controls.Add(userControl);
            // Count is read after Add: the 2nd, 4th and 6th children end their rows, so the 3rd
            // starts a new row and the 4th sits beside it.
            if (this.Controls.Count % 2 == 0)
                this.SetFlowBreak(userControl, true);
        }
    }
}
