/*
 * Case view for a two-way case that grows its data panel as the case moves forward. Each case
 * change ensures that the case-data control exists. It adds the upload-data control once the state
 * is past DataReleased, and appends one download-data control for each download request not yet
 * shown. Every control is created once and appended to the same flow panel, so the panel keeps the
 * order in which they were created.
 */
using Quanotra.Brirelio.Engine.Case;
using Quanotra.Brirelio.Engine.Data;
using Quanotra.Brirelio.Gui.Resources;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace Quanotra.Brirelio.Gui.UserControls
{
	public class TwoWayPivCaseControl : CaseUserControl
	{
		/// <summary>
		/// The download counter starts at zero so that the first case change builds a control for
		/// every existing request.
		/// </summary>
		public TwoWayPivCaseControl(AbstractTwoWayCase useCase)
			: base (useCase)
		{
			Trace.WriteLine(string.Format("TwoWayPivCaseControl.ctor.Begin()"));
			this.nbDownloadDataUserControls = 0;
			this.InitializeComponent();
			Trace.WriteLine(string.Format("TwoWayPivCaseControl.ctor.End()"));
		}

		private AbstractTwoWayCase TwoWayCase
		{
			get
			{
				return this.Case as AbstractTwoWayCase;
			}
		}

		protected override void OnCaseChanged(AbstractCase useCase, CaseChangedEventArgs e)
		{
			Trace.WriteLine(string.Format("TwoWayPivCaseControl.OnCaseChanged.Begin()"));
			base.OnCaseChanged(useCase, e);

			this.EnsureCaseDataUserControl();

			// The comparison depends on the numeric order of the CaseState values: only states
			// declared after DataReleased add the upload control.
			if (e.CurrentState > CaseState.DataReleased)
			{
				this.EnsureUploadDataUserControl();
			}

			this.EnsureDownloadDataUserControls();
			Trace.WriteLine(string.Format("TwoWayPivCaseControl.OnCaseChanged.End()"));
		}

		private void EnsureCaseDataUserControl()
		{
			if (this.caseDataUserControl == null)
			{
				this.caseDataUserControl = new CaseDataUserControl(this.TwoWayCase);
				this.flowLayoutPanelData.Controls.Add(this.caseDataUserControl);
			}
		}

		private void EnsureUploadDataUserControl()
		{
			if (this.uploadDataUserControl == null)
			{
				this.uploadDataUserControl = new UploadDataUserControl(this.TwoWayCase);
				this.flowLayoutPanelData.Controls.Add(this.uploadDataUserControl);
			}
		}

		/// <summary>
		/// Appends only the requests beyond those already shown. Example: if the counter is 2 and
		/// there are now 3 requests, only index 2 is added and the counter becomes 3. Requests and
		/// responses are read by the same index, so the response list needs at least as many
		/// entries as the request list.
		/// </summary>
		private void EnsureDownloadDataUserControls()
		{
			var downloadRequests = this.TwoWayCase.GetDownloadRequestData();
			var downloadResponses = this.TwoWayCase.GetDownloadResponseData();
			var nbDownloadDataUserControls = downloadRequests.Count;
			
			for (var i = this.nbDownloadDataUserControls; i < nbDownloadDataUserControls; i += 1)
			{
				var downloadRequest = downloadRequests[i];
				var downloadResponse = downloadResponses[i];
				var downloadDataUserControl = new DownloadDataUserControl(downloadRequest, downloadResponse);

				this.flowLayoutPanelData.Controls.Add(downloadDataUserControl);
			}

			this.nbDownloadDataUserControls = nbDownloadDataUserControls;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(TwoWayPivCaseControl));
			this.flowLayoutPanel1 = new FlowLayoutPanel();
			this.panel1 = new Panel();
			this.flowLayoutPanelData = new FlowLayoutPanel();
			this.flowLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
			this.flowLayoutPanel1.Controls.Add(this.panel1);
			this.flowLayoutPanel1.Controls.Add(this.flowLayoutPanelData);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			resources.ApplyResources(this.flowLayoutPanelData, "flowLayoutPanelData");
			this.flowLayoutPanelData.Name = "flowLayoutPanelData";
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.flowLayoutPanel1);
			this.Name = "TwoWayPivCaseControl";
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private CaseDataUserControl caseDataUserControl;
		private UploadDataUserControl uploadDataUserControl;
		/// <summary>
		/// Number of download requests already shown, which is the index where the next append
		/// starts.
		/// </summary>
		private int nbDownloadDataUserControls;
		private IContainer components;
		private FlowLayoutPanel flowLayoutPanel1;
		private FlowLayoutPanel flowLayoutPanelData;
		private Panel panel1;
	}
}
