/*
 * Builds a read-only summary panel for one case, where each row is a label and a value appended to
 * a two-column flow panel. Most rows are filled once from the case and its upload request during
 * construction. The state and end-time rows are kept and rewritten by UpdateTexts.
 * InitializeComponent must run first so the panel exists, and the rows must be added before
 * UpdateTexts writes into the stored row controls.
 */
using System.Windows.Forms;
using Quanotra.Brirelio3.Gui.Resources;
using Quanotra.Brirelio3.Gui.Layouts;
using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.Engine.Case;

namespace Quanotra.Brirelio3.Gui.UserControls
{
	public class CaseDataUserControl : UserControl
	{
		/// <summary>
		/// The case shown by this control. It is read at construction and again on every
		/// UpdateTexts call.
		/// </summary>
		private readonly AbstractCase brirelioCase;
		/// <summary>
		/// Kept so UpdateState can overwrite the row's value later. It is null until
		/// InitializeState runs.
		/// </summary>
		private LabeledValueUserControl labeledValueUserControlState;
		private LabeledValueUserControl labeledValueUserControlEndTime;
		private System.ComponentModel.IContainer components;
		private TwoColumnFlowLayoutPanel flowLayoutPanel;

		public CaseDataUserControl(AbstractCase brirelioCase)
		{
			this.brirelioCase = brirelioCase;
			InitializeComponent();

			InitializeDynamicComponents();
			// Fills the state and end-time rows, which were added with empty values.
			UpdateTexts();
		}

		/// <summary>
		/// Komponenten, die vom Instanz von <see cref="CaseType"/> abhängen, werden hier
		/// initialisiert.
		/// </summary>
		private void InitializeDynamicComponents()
		{
			// The request is fetched once and shared by the row initializers. They read its
			// members directly, so the case must supply a request.
			var requestData = this.GetUploadRequest();
			// Null unless the case is an AbstractOneWayCase.
			var uploadResponse = this.GetUploadResponse();

			// Each call appends a row, so the order of these calls is the order of the rows on
			// screen.
			InitializeType();
			InitializeReceiver(requestData);

			InitializeBrirelioNumber(requestData, uploadResponse);
			InitializeState(requestData);
			this.InitializeStartTime();
			this.InitializeEndTime();
			InitializeTestCase(requestData);
			InitializeDataRelease(requestData);
			InitializeSubstitution(requestData);
		}

		private UploadRequest GetUploadRequest()
		{
			return this.brirelioCase.GetUploadRequestData();
		}

		private UploadResponse GetUploadResponse()
		{
			AbstractOneWayCase oneWayCase = this.brirelioCase as AbstractOneWayCase;
			UploadResponse uploadResponse = null;
			
			if (oneWayCase != null)
				uploadResponse = oneWayCase.GetUploadResponseData();

			return uploadResponse;
		}

		/// <summary>
		/// Can be called any number of times after construction. It rewrites only the values of the
		/// two stored rows, never the labels.
		/// </summary>
		public void UpdateTexts()
		{
			this.UpdateState();
			this.UpdateEndTime();
		}

		private void InitializeType()
		{
			string label = Texts.CaseType;
			string value = TextGenerator.GetCaseTypeString(this.brirelioCase.Type);

			this.flowLayoutPanel.AddLabeledValue(label, value);
		}

		private void InitializeReceiver(UploadRequest requestData)
		{
			EndReceiver receiver = requestData.EndReceiver;

			string label = Texts.EndReceiver;
			string value = TextGenerator.GetEndReceiverText(receiver);

			this.flowLayoutPanel.AddLabeledValue(label, value);
		}

		private void InitializeBrirelioNumber(UploadRequest requestData, UploadResponse uploadResponse)
		{
			string label = TextGenerator.GetBrirelioIdLabel(this.brirelioCase);
			string value = this.brirelioCase.BrirelioId;

			this.flowLayoutPanel.AddLabeledValue(label, value);
		}

		private void InitializeState(UploadRequest requestData)
		{
			string label = Texts.State;
			string value = "";

			this.labeledValueUserControlState = this.flowLayoutPanel.AddLabeledValue(label, value);
		}

		private void UpdateState()
		{
			var text = TextGenerator.GetStateText(this.brirelioCase);
			this.labeledValueUserControlState.Value = text;
		}

		private void InitializeStartTime()
		{
			string label = Resources.Texts.StartDate;
			string value = this.brirelioCase.StartTime.ToString();

			this.flowLayoutPanel.AddLabeledValue(label, value);
		}

		private void InitializeEndTime()
		{
			string label = Resources.Texts.EndDate;
			string value = "";

			this.labeledValueUserControlEndTime = this.flowLayoutPanel.AddLabeledValue(label, value);
		}

		private void UpdateEndTime()
		{
			var text = "";

			// The end time is shown only once IsDone is true. Until then the row shows an empty
			// value.
			if (this.brirelioCase.IsDone)
				text = this.brirelioCase.EndTime.ToString();

			this.labeledValueUserControlEndTime.Value = text;
		}

		private void InitializeTestCase(UploadRequest requestData)
		{
			string label = Texts.IsTestCase;
			string value = TextGenerator.GetYesOrNoText(requestData.IsTestCase);

			this.flowLayoutPanel.AddLabeledValue(label, value);
		}

		private void InitializeDataRelease(UploadRequest requestData)
		{
			// The row asks whether a release is required, so the skip flag is inverted. For
			// example, SkipDataRelease true shows the No text.
			bool dataReleaseIsRequired = !requestData.SkipDataRelease;

			string label = Texts.IsDataReleaseRequired;
			string value = TextGenerator.GetYesOrNoText(dataReleaseIsRequired);

			this.flowLayoutPanel.AddLabeledValue(label, value);
		}


		private void InitializeSubstitution(UploadRequest requestData)
		{
			Substitution substitution = requestData.Substitution;

			// Each substitution id row is added only when that id is non-null, so the panel shows
			// zero, one or two of these rows.
			if (substitution != null)
			{
				string requestId = substitution.RequestId;
				string responseId = substitution.ResponseId;

				if (requestId != null)
				{
					string label = Texts.SubstitutionRequestId;
					string value = requestId;

					this.flowLayoutPanel.AddLabeledValue(label, value);
				}

				if (responseId != null)
				{
					string label = Texts.SubstitutionResponseId;
					string value = responseId;

					this.flowLayoutPanel.AddLabeledValue(label, value);
				}
			}
			
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.Windows.Forms.GroupBox groupBox1;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CaseDataUserControl));
			this.flowLayoutPanel = new TwoColumnFlowLayoutPanel();
			groupBox1 = new System.Windows.Forms.GroupBox();
			groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			resources.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Controls.Add(this.flowLayoutPanel);
			groupBox1.MinimumSize = new System.Drawing.Size(25, 25);
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;
			// 
			// flowLayoutPanel
			// 
			resources.ApplyResources(this.flowLayoutPanel, "flowLayoutPanel");
			this.flowLayoutPanel.Name = "flowLayoutPanel";
			// 
			// CaseDataUserControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(groupBox1);
			this.Name = "CaseDataUserControl";
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
