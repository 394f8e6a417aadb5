/*
 * A flow panel that places a thin etched line between consecutive child panels. Every add method
 * inserts a separator before the new child unless the panel is empty, so children and separators
 * alternate with a child first. Removal takes out a panel together with the separator just before
 * it.
 */
using System;
using System.Windows.Forms;

namespace Quanotra.Brirelio.Gui.Layouts
{
    public sealed class SeparatedFlowLayoutPanel : FlowLayoutPanel
    {
        public SeparatedFlowLayoutPanel()
        {
        }

        public TwoColumnFlowLayoutPanel AddTwoColumnFlowLayout()
        {
            return this.AddUserControl<TwoColumnFlowLayoutPanel>();
        }

        public void AddTwoColumnFlowLayout(TwoColumnFlowLayoutPanel panel)
        {
            // The first child gets no separator, so separators only ever sit between children.
            if (this.Controls.Count > 0)
            {
                this.AddVerticalSeparator();
            }
            this.Controls.Add(panel);
        }
        
        /// <summary>
        /// Does nothing if the panel is not a child. Example: with children panel, separator, panel
        /// at indices 0, 1, 2, removing index 2 also removes the separator now at index 1.
        /// </summary>
        public void RemoveTwoColumnFlowLayout(TwoColumnFlowLayoutPanel panel)
        {
            if (this.Controls.Contains(panel))
            {
                var index = this.Controls.GetChildIndex(panel);
                this.Controls.RemoveAt(index);
                if (index > 1)
                {
                    this.Controls.RemoveAt(index-1);
                }
            }
        }

        public ButtonFlowLayoutPanel AddButtonFlowLayout()
        {
            return this.AddUserControl<ButtonFlowLayoutPanel>();
        }

        /// <summary>
        /// Shared by the typed add methods. The new() constraint lets it build any control with a
        /// parameterless constructor.
        /// </summary>
        private T AddUserControl<T>() where T : Control, new()
        {
            if (this.Controls.Count > 0)
            {
                this.AddVerticalSeparator();
            }

            var control = new T();
            this.Controls.Add(control);
            return control;
        }

        private void AddVerticalSeparator()
        {
            // A non-autosized bordered label 2 pixels high draws the line, and left/right
            // anchoring stretches it across the panel width.
            var verticalSeparator = new Label()
            {
                Anchor = AnchorStyles.Left | AnchorStyles.Right,
                AutoSize = false,
                BorderStyle = BorderStyle.Fixed3D,
                Height = 2,
                Margin = new Padding(0, 5, 0, 5),
                Text = null // this prevents InitializeComponent of the Designer from generating code...             
            }
            ;
            this.Controls.Add(verticalSeparator);
        }
    }
}
