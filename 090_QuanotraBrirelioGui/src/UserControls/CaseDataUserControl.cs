/*
 * Shows one case's data as label and value rows in a two-column panel and keeps the state and
 * end-time rows current as the case changes. The constructor builds all rows once, outside design
 * mode, and keeps references only to the state and end-time rows; both start empty. The base class
 * subscribes to the case when the control loads, and change events arrive through the
 * OnCaseChanged override, which rewrites those two rows.
 */
using Quanotra.Brirelio.Engine.Case;
using Quanotra.Brirelio.Gui.Resources;
using Quanotra.Brirelio.Model;

using System;
using System.Diagnostics;
using System.Linq;

using System.Windows.Forms;

namespace Quanotra.Brirelio.Gui.UserControls
{
	public partial class CaseDataUserControl : CaseUserControl
	{
		public CaseDataUserControl(AbstractCase useCase)
			: base(useCase)
		{
			InitializeComponent();
			// Building rows reads the case, which the designer does not have, so the designer sees
			// only the empty group box.
			if (!Util.InDesignMode)
			{
				InitializeDynamicComponent();
			}
		}

		protected override void OnCaseChanged(AbstractCase useCase, CaseChangedEventArgs e)
		{
			base.OnCaseChanged(useCase, e);

			// Both rows are overwritten on every change, so a change with no end time clears a
			// time shown before.
			string stateText = TextGenerator.GetStateText(e);
			labeledValueUserControlState.Value = stateText;

			string endTimeText = e.EndTime.HasValue ? e.EndTime.Value.ToString() : string.Empty;
			labeledValueUserControlEndTime.Value = endTimeText;
		}

        private LabeledValueUserControl labeledValueUserControlState;
		private LabeledValueUserControl labeledValueUserControlEndTime;

		private void InitializeDynamicComponent()
		{
            Trace.WriteLine(string.Format("CaseDataUserControl.InitializeDynamicComponent.Begin(width={0})", this.Width));

			// Rows appear in the order they are added, so moving these calls reorders the display.
			flowLayoutPanel.AddLabeledValue(Texts.CaseType, TextGenerator.GetCaseTypeString(Case.Type));

		    flowLayoutPanel.AddLabeledValue(Texts.StartDate, Case.StartTime.ToString());
			// The reference is kept so OnCaseChanged can fill the end time later.
			labeledValueUserControlEndTime = flowLayoutPanel.AddLabeledValue(Texts.EndDate, string.Empty);

		    var uploadRequest = Case.UploadRequest;
		    InitializeReceiver(uploadRequest);

		    flowLayoutPanel.AddLabeledValue(TextGenerator.GetBrirelioIdLabel(Case), Case.DeclarationId);

			labeledValueUserControlState = flowLayoutPanel.AddLabeledValue(Texts.State, string.Empty);

		    flowLayoutPanel.AddLabeledValue(Texts.IsTestCase, TextGenerator.YesOrNoText(uploadRequest.IsTestCase));

		    InitializeSubstitution(uploadRequest);

		    Trace.WriteLine(string.Format("CaseDataUserControl.InitializeDynamicComponent.End(width={0})", this.Width));
        }

	    private void InitializeReceiver(UploadRequest uploadRequest)
	    {
	        // Single requires exactly one processed receiver and throws InvalidOperationException
	        // for zero or several, which would stop the control from being built.
	        var receiver = uploadRequest.ProcessedReceivers().Single();
	        string label = Texts.EndReceiver;
	        string value = TextGenerator.DisplayName(receiver);
	        flowLayoutPanel.AddLabeledValue(label, value);
	    }

	    private void InitializeSubstitution(UploadRequest uploadRequest)
	    {
	        var substitution = uploadRequest.Substitution;
	        // Cases without a substitution add no substitution rows.
	        if (substitution == null)
	        {
	            return;
	        }

	        // For versions before V4 the substitution is cast to SubstitutionV3; a
	        // different type there would make svdec3 null and throw on the next line.
	        if (Case.Version < BrirelioVersion.V4)
	        {
	            var svdec3 = substitution as SubstitutionV3;
	            string requestId = svdec3.PredecessorRequestId;
	            if (requestId != null)
	            {
	                flowLayoutPanel.AddLabeledValue(Texts.SubstitutionRequestId, requestId);
	            }
            }

            // This row uses the same label as the version 3 request id row, so an older case with
            // both values shows two rows with that label.
            string id = substitution.PredecessorIdWithAcceptedState;
	        if (id != null)
	        {
	            flowLayoutPanel.AddLabeledValue(Texts.SubstitutionRequestId, id);
	        }
        }
    }
}
