using Quanotra.Brirelio.Engine.Case;

using System;

using System.Windows.Forms;

namespace Quanotra.Brirelio.Gui.UserControls
{
	/// <summary>
	/// Base control that owns a CaseSubscriptor, routes its notifications to the virtual
	/// OnCaseChanged, and keeps itself horizontally centred in its parent whenever it is resized.
	/// </summary>
	public class CaseSubscriptorUserControl : UserControl
	{
        private readonly CaseSubscriptor subscriptor;
        
        public CaseSubscriptorUserControl()
        {
            // The callback is the virtual method, so overrides in derived controls receive the
            // events.
            subscriptor = new CaseSubscriptor(OnCaseChanged);
        }

        protected CaseSubscriptor Subscriptor
        {
            get
            {
                return subscriptor;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The subscriptor is released only on an explicit Dispose, together with the
                // control.
                subscriptor.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnResize(EventArgs e)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0}.OnResize.Begin(left={1})", this.GetType().Name, this.Left));
            if (!Util.InDesignMode)
            {
                Control parentControl = this.Parent;
                if (parentControl != null)
                {
                    // Centres the control: a parent 500 wide and a control 300 wide give Left =
                    // (500 - 300) / 2 = 100.
                    this.Left = (this.Parent.Width - this.Width) / 2;
                }
            }

            base.OnResize(e);

            System.Diagnostics.Trace.WriteLine(string.Format("{0}.OnResize.End(left={1})", this.GetType().Name, this.Left));
        }

		/// <summary>
		/// Does nothing by default, so controls that do not override it ignore case changes.
		/// </summary>
		protected virtual void OnCaseChanged(AbstractCase useCase, CaseChangedEventArgs e)
		{
		}
	}
}
