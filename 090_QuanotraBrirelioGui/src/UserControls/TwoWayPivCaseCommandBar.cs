/*
 * Command bar for a two-way case with three buttons: release data, download data and integrate
 * data. Each case change sets which buttons are enabled from flags in the event args. Release runs
 * synchronously; download and integration run asynchronously behind a wait form through
 * ErrorManager. For download and integration, a failure is written to the case's failure file
 * before the exception is rethrown to ErrorManager.
 */
using Quanotra.Brirelio.Engine.Case;
using Quanotra.Brirelio.Gui.Forms;
using Quanotra.Brirelio.Gui.Resources;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Quanotra.Brirelio.Gui.UserControls
{
	public class TwoWayPivCaseCommandBar : CaseUserControl
	{
		public TwoWayPivCaseCommandBar(BrirelioCaseManager manager, AbstractTwoWayCase useCase)
			: base (useCase)
		{
			this.manager = manager;
			InitializeComponent();
		}

		protected override void OnCaseChanged(AbstractCase useCase, CaseChangedEventArgs e)
		{
			base.OnCaseChanged(useCase, e);

			this.UpdateButtonsState(e);
		}

		private AbstractTwoWayCase TwoWayCase
		{
			get
			{
				return this.Case as AbstractTwoWayCase;
			}
		}

		/// <summary>
		/// Integration stays enabled both for a first integration and for a reintegration; the
		/// click handler then chooses which of the two to run.
		/// </summary>
		private void UpdateButtonsState(CaseChangedEventArgs e)
		{
			this.buttonNotifyDataRelease.Enabled = e.IsStateValidForDataRelease;			
			this.buttonDownloadData.Enabled = e.IsStateValidForDownload;
			this.buttonIntegrateData.Enabled = e.IsStateValidForIntegration || e.IsStateValidForReintegration;
		}

		private void HandleClickOnButtonNotifyDataRelease(object sender, EventArgs e)
		{
			Action action = () => this.TwoWayCase.ReleaseData();

			ErrorManager.ExecuteLogAndWarn(this, action);
		}

		/// <summary>
		/// The bare throw keeps the original exception and stack trace for ErrorManager after the
		/// failure file has been written.
		/// </summary>
		private void HandleClickOnButtonDownloadData(object sender, EventArgs e)
		{
			Action action = () => 
			{
				try
				{
					this.TwoWayCase.DownloadData();
				}
				catch (Exception ex)
				{
					var logMessage = ErrorManager.GetLogMessage(DateTime.Now, ex);

					(this.TwoWayCase as AbstractCase).WriteFailureFile(logMessage);
					throw;
				}
			};

			var operation = WaitFormOperation.Downloading;

			ErrorManager.ExecuteAsynchronouslyLogAndWarn(this, action, operation);
		}

		/// <summary>
		/// Chooses one of three paths. For a test case, a message explains that integration is not
		/// possible and nothing runs. When the state is DataDownloaded, the data is integrated and
		/// the case is then finished. In any other state, the user must confirm a reintegration;
		/// choosing Cancel leaves the action null, so nothing runs.
		/// </summary>
		private void HandleClickOnButtonIntegrateData(object sender, EventArgs e)
		{
			Action action = null;

			if (this.TwoWayCase.GetUploadRequestData().IsTestCase == true)
			{
				var text = Texts.DataIntegrationNotPossibleTestText;
				var title = Texts.DataIntegrationNotPossibleTestCaption;

				MessageBox.Show (this, text, title, MessageBoxButtons.OK);
			}
			else if (this.TwoWayCase.CurrentState == CaseState.DataDownloaded)
			{
				action = () =>
				{
					try
					{
						this.TwoWayCase.IntegrateData(this.manager);
						// Finish is reached only if IntegrateData returned normally; an exception
						// skips it and goes to the failure file.
						this.TwoWayCase.Finish();
					}
					catch (Exception ex)
					{
						var logMessage = ErrorManager.GetLogMessage(DateTime.Now, ex);

						(this.TwoWayCase as AbstractCase).WriteFailureFile(logMessage);
						throw;
					}
				};
			}
			else
			{
				var text = Texts.DataAlreadyIntegratedText;
				var title = Texts.DataAlreadyIntegratedCaption;

				var result = MessageBox.Show (this, text, title, MessageBoxButtons.OKCancel);

				if (result == DialogResult.OK)
				{
					action = () =>
					{
						try
						{
							this.TwoWayCase.ReintegrateData(this.manager);
						}
						catch (Exception ex)
						{
							var logMessage = ErrorManager.GetLogMessage(DateTime.Now, ex);

							(this.TwoWayCase as AbstractCase).WriteFailureFile(logMessage);
							throw;
						}
					};
				}
			}

			// Action is null after the test-case message or a cancelled confirmation.
			if (action != null)
			{
				ErrorManager.ExecuteAsynchronouslyLogAndWarn(this, action, WaitFormOperation.Processing);
			}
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
			var resources = new ComponentResourceManager(typeof(TwoWayPivCaseCommandBar));
			this.buttonNotifyDataRelease = new Button();
			this.buttonIntegrateData = new Button();
			this.buttonDownloadData = new Button();
			this.SuspendLayout();
			resources.ApplyResources(this.buttonNotifyDataRelease, "buttonNotifyDataRelease");
			this.buttonNotifyDataRelease.Name = "buttonNotifyDataRelease";
			this.buttonNotifyDataRelease.UseVisualStyleBackColor = true;
			this.buttonNotifyDataRelease.Click += new EventHandler(this.HandleClickOnButtonNotifyDataRelease);
			resources.ApplyResources(this.buttonIntegrateData, "buttonIntegrateData");
			this.buttonIntegrateData.Name = "buttonIntegrateData";
			this.buttonIntegrateData.UseVisualStyleBackColor = true;
			this.buttonIntegrateData.Click += new EventHandler(this.HandleClickOnButtonIntegrateData);
			resources.ApplyResources(this.buttonDownloadData, "buttonDownloadData");
			this.buttonDownloadData.Name = "buttonDownloadData";
			this.buttonDownloadData.UseVisualStyleBackColor = true;
			this.buttonDownloadData.Click += new EventHandler(this.HandleClickOnButtonDownloadData);
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.buttonNotifyDataRelease);
			this.Controls.Add(this.buttonIntegrateData);
			this.Controls.Add(this.buttonDownloadData);
			this.Name = "TwoWayPivCaseCommandBar";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Passed to IntegrateData and ReintegrateData.
		/// </summary>
		private readonly BrirelioCaseManager manager;
		private IContainer components;
		private Button buttonNotifyDataRelease;
		private Button buttonIntegrateData;
		private Button buttonDownloadData;
	}
}
