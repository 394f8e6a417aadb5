/*
 * Builds a panel for one one-way PIV declaration case: case data and upload data controls stacked
 * above two buttons. Each button runs one case action through ErrorManager.ExecuteLogAndWarn, then
 * calls UpdateControl. UpdateControl refreshes the case texts, recomputes both buttons' enabled
 * state from the case, and passes the case to the main form's UpdateCaseData.
 */
using Quanotra.Brirelio3.Engine.Case;
using Quanotra.Brirelio3.Gui.Forms;
using Quanotra.Brirelio3.Gui.Resources;
using System;
using System.Windows.Forms;

namespace Quanotra.Brirelio3.Gui.UserControls
{
	/// <summary>
	/// Panel for one PIV declaration without acknowledgement: the case data, the upload data, and
	/// the data-release notice and finish buttons, enabled as the case state allows.
	/// </summary>
	public class OneWayPivDeclarationCaseControl : UserControl
	{
		public OneWayPivDeclarationCaseControl(CasesBrowserForm mainForm, OneWayPivDeclarationCase pivDeclarationCase)
		{
			this.mainForm = mainForm;
			this.pivDeclarationCase = pivDeclarationCase;

			this.caseDataUserControl = new CaseDataUserControl(pivDeclarationCase);
			// The upload data is read once here; UpdateControl refreshes only the case data
			// control, not this one.
			var uploadDataUserControl = new UploadDataUserControl(pivDeclarationCase.GetUploadRequestData(), pivDeclarationCase.GetUploadResponseData());
			this.buttonNotifyDataRelease = new Button { Text = Texts.DataRelease, AutoSize = true };
			this.buttonFinish = new Button { Text = Texts.Ended, AutoSize = true };
			this.buttonNotifyDataRelease.Click += this.HandleClickOnButtonNotifyDataRelease;
			this.buttonFinish.Click += this.HandleClickOnButtonFinish;

			var buttons = new FlowLayoutPanel { AutoSize = true };
			buttons.Controls.Add(this.buttonNotifyDataRelease);
			buttons.Controls.Add(this.buttonFinish);
			var layout = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
			layout.Controls.Add(this.caseDataUserControl);
			layout.Controls.Add(uploadDataUserControl);
			layout.Controls.Add(buttons);
			this.Controls.Add(layout);
			this.AutoSize = true;

			// Sets the buttons to what the case allows before the panel is first shown.
			this.UpdateButtonEnabledState();
		}

		private void UpdateButtonEnabledState()
		{
			// Both flags are read from the case each time, so the buttons follow whatever state
			// the last action left.
			this.buttonNotifyDataRelease.Enabled = this.pivDeclarationCase.IsStateValidForDataRelease();
			this.buttonFinish.Enabled = this.pivDeclarationCase.IsStateIsValidForFinish();
		}

		private void UpdateControl()
		{
			this.caseDataUserControl.UpdateTexts();
			this.UpdateButtonEnabledState();
			// The main form is updated last, after this panel already shows the new state.
			this.mainForm.UpdateCaseData(this.pivDeclarationCase);
		}

		private void HandleClickOnButtonNotifyDataRelease(object sender, EventArgs e)
		{
			// UpdateControl follows the action, so the texts and buttons show the state the case
			// reached after ExecuteLogAndWarn returns.
			ErrorManager.ExecuteLogAndWarn(this, () => this.pivDeclarationCase.NotifyThatDataHasBeenReleased());
			this.UpdateControl();
		}

		private void HandleClickOnButtonFinish(object sender, EventArgs e)
		{
			ErrorManager.ExecuteLogAndWarn(this, () => this.pivDeclarationCase.Finish());
			this.UpdateControl();
		}

		private readonly CasesBrowserForm mainForm;
		private readonly OneWayPivDeclarationCase pivDeclarationCase;
		private readonly CaseDataUserControl caseDataUserControl;
		private readonly Button buttonNotifyDataRelease;
		private readonly Button buttonFinish;
	}
}
