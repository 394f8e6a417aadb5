/*
 * Holds the case a control displays and subscribes to that case once the control loads, outside
 * design mode.
 */
using Quanotra.Brirelio.Engine.Case;

using System;
using System.Windows.Forms;

namespace Quanotra.Brirelio.Gui.UserControls
{
	public class CaseUserControl : CaseSubscriptorUserControl
	{
		private readonly AbstractCase useCase;

		/// <summary>
		/// Exists only for the designer; at runtime it throws, so a case must always be supplied.
		/// </summary>
		public CaseUserControl()
		{
            System.Diagnostics.Trace.WriteLine(string.Format("CaseForm.DesignMode = {0}", DesignMode));
            System.Diagnostics.Trace.WriteLine(string.Format("Util.InDesignMode = {0}", Util.InDesignMode));

            if (!Util.InDesignMode)
            {
                throw new InvalidOperationException("Please use non empty constructor");
            }
		}

		public CaseUserControl(AbstractCase useCase)
		{
			if (useCase == null)
			{
				throw new ArgumentNullException();
			}
			this.useCase = useCase;
		}

		protected AbstractCase Case
		{
			get
			{
				return useCase;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!Util.InDesignMode)
			{
				// Subscribing happens at load rather than in the constructor, so events start only
				// once the control is shown.
				Subscriptor.Subscribe(new AbstractCase[] { useCase });
			}
		}
	}
}
