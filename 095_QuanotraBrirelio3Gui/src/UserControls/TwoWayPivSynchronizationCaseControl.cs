/*
 * Shows one synchronization case as a column of data panels above three action buttons: a case
 * summary, the upload request/response pair, and one panel per download request/response pair.
 * Button availability follows the case's state checks. Each click hands a case operation to
 * ErrorManager, after which UpdateControl refreshes texts and button states, appends panels for
 * newly recorded downloads and passes the case to the main form. InitializeComponent must run
 * before InitializeDynamicComponents, which fills flowLayoutPanelData and sets the buttons created
 * there. A successful integration closes the main form.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Quanotra.Brirelio3.Engine;
using Quanotra.Brirelio3.Engine.Case;
using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.Gui.Resources;

namespace Quanotra.Brirelio3.Gui.UserControls
{
    public class TwoWayPivSynchronizationCaseControl : UserControl
    {
        public TwoWayPivSynchronizationCaseControl(Forms.CasesBrowserForm mainForm, BrirelioEngine engine, BrirelioCaseManager manager, TwoWayPivSynchronizationCase pivSynchronizationCase)
        {
            this.mainForm = mainForm;
            this.engine = engine;
            this.manager = manager;
            this.pivSynchronizationCase = pivSynchronizationCase;

            // Zero here makes the first download refresh add a panel for each download the case
            // already holds.
            this.nbDownloadDataUserControls = 0;

            this.InitializeComponent();
            this.InitializeDynamicComponents();
        }

        private void InitializeDynamicComponents()
        {
            // The summary panel is kept in a field so UpdateControl can refresh its texts.
            this.caseDataUserControl = new CaseDataUserControl(this.pivSynchronizationCase);
            this.flowLayoutPanelData.Controls.Add(this.caseDataUserControl);

            this.InitializeUploadDataUserControl();
            this.InitializeDownloadDataUserControls();
            
            // Set last, once every data panel reflects the current case.
            this.UpdateButtonEnableState();
        }

        /// <summary>
        /// Order: summary texts, new download panels, button states, then the main form is updated
        /// with this case.
        /// </summary>
        private void UpdateControl()
        {
            this.caseDataUserControl.UpdateTexts();
            this.InitializeDownloadDataUserControls();
            this.UpdateButtonEnableState();

            this.mainForm.UpdateCaseData(this.pivSynchronizationCase);
        }

        private void InitializeUploadDataUserControl()
        {
            // Built once; UpdateControl does not rebuild the upload panel.
            UploadRequest uploadRequestData = this.pivSynchronizationCase.GetUploadRequestData();
            UploadResponse uploadResponseData = this.pivSynchronizationCase.GetUploadResponseData();

            UploadDataUserControl uploadDataControl = new UploadDataUserControl(uploadRequestData, uploadResponseData);
            this.flowLayoutPanelData.Controls.Add(uploadDataControl);
        }

        private void InitializeDownloadDataUserControls()
        {
            // Responses are taken by the same index as requests, so the response collection needs
            // at least as many items as the request collection, or the indexer throws.
            ReadOnlyCollection<DownloadRequest> downloadRequestData = this.pivSynchronizationCase.GetDownloadRequestData();
            ReadOnlyCollection<DownloadResponse> downloadResponseData = this.pivSynchronizationCase.GetDownloadResponseData();

            int nbDownloadData = downloadRequestData.Count;
            // Resumes after the panels already shown. Example: 1 shown and 3 requests now, so i
            // runs 1 and 2, two panels are added and the count becomes 3.
            for (int i = this.nbDownloadDataUserControls; i < nbDownloadData; ++i)
            {
                DownloadRequest downloadRequestDatum = downloadRequestData[i];
                DownloadResponse downloadResponseDatum = downloadResponseData[i];

                DownloadDataUserControl downloadDataControl = new DownloadDataUserControl(downloadRequestDatum, downloadResponseDatum);
                this.flowLayoutPanelData.Controls.Add(downloadDataControl);
            }

            // Saved so a later call only adds what is new.
            this.nbDownloadDataUserControls = nbDownloadData;
        }

        private void UpdateButtonEnableState()
        {
            this.buttonNotifyDataRelease.Enabled = this.pivSynchronizationCase.IsStateValidForDataRelease();
            this.buttonDownloadData.Enabled = this.pivSynchronizationCase.IsStateValidForDownload();
            // Enabled if either first integration or reintegration is allowed.
            this.buttonIntegrateData.Enabled = this.pivSynchronizationCase.IsStateValidForIntegration()
                                            || this.pivSynchronizationCase.IsStateValidForReintegration();
        }

        private void HandleClickOnButtonNotifyDataRelease(object sender, EventArgs e)
        {
            Action action = () =>
            {
                this.pivSynchronizationCase.NotifyThatDataHasBeenReleased();
            };

            // Runs without a wait-form operation, unlike the download and integration actions.
            ErrorManager.ExecuteLogAndWarn(this, action);
            this.UpdateControl();
        }

        private void HandleClickOnButtonDownloadData(object sender, EventArgs e)
        {
            Action action = () =>
            {
                try
                {
                    // A failed download is logged to the case's failure file, then rethrown so
                    // ErrorManager can report it.
                    this.pivSynchronizationCase.DownloadData(this.engine);
                }
                catch (Exception exception)
                {
                    string logMessage = ErrorManager.GetLogMessage(DateTime.Now, exception);
                    this.pivSynchronizationCase.WriteFailureFile(logMessage);

                    // A bare throw keeps the original stack trace.
                    throw;
                }
            };

            var operation = Forms.WaitFormOperation.Downloading;
            ErrorManager.ExecuteAsynchronouslyLogAndWarn(this, action, operation);
            this.UpdateControl();
        }

        /// <summary>
        /// Clic sur le bouton d'intégration des données.
        /// </summary>
        /// <remarks>
        /// Le fichier de log (s'il existe) n'a pas besoin d'être détruit. En effet, il s'agira du
        /// même que celui qui sera généré en cas de succès. Le fichier de log et le fichier de
        /// résultat se trouveraient alors toujours dans le dossier "intégré".
        /// </remarks>
        private void HandleClickOnButtonIntegrateData(object sender, EventArgs e)
        {
            // Left null for a test case or a cancelled prompt, which skips both the refresh and
            // the close.
            Action action = null;

            // Becomes true only inside an action whose case calls completed without an exception.
            bool integrated = false;

            // Integration is refused for test cases.
            if (this.pivSynchronizationCase.GetUploadRequestData().IsTestCase)
            {
                string message = Texts.DataIntegrationNotPossibleTestText;
                string caption = Texts.DataIntegrationNotPossibleTestCaption;

                MessageBox.Show(this, message, caption, MessageBoxButtons.OK);
            }
            else if (this.pivSynchronizationCase.CurrentState == TwoWayPivSynchronizationCase.State.DataDownloaded)
            {
                // In the DataDownloaded state, data is integrated and the case finished, in that
                // order.
                action = () =>
                {
                    try
                    {
                        this.pivSynchronizationCase.IntegrateData(this.manager);
                        this.pivSynchronizationCase.Finish();

                        integrated = true;
                    }
                    catch (Exception exception)
                    {
                        string logMessage = ErrorManager.GetLogMessage(DateTime.Now, exception);
                        this.pivSynchronizationCase.WriteFailureFile(logMessage);

                        throw;
                    }
                };
            }
            else
            {
                // Outside DataDownloaded, the user must confirm reintegration with OK; Cancel
                // leaves action null.
                string message = Texts.DataAlreadyIntegratedText;
                string caption = Texts.DataAlreadyIntegratedCaption;
                DialogResult result = MessageBox.Show(this, message, caption, MessageBoxButtons.OKCancel);

                if (result == DialogResult.OK)
                {
                    action = () =>
                    {
                        try
                        {
                            // Reintegration does not call Finish.
                            this.pivSynchronizationCase.ReintegrateData(this.manager);

                            integrated = true;
                        }
                        catch (Exception exception)
                        {
                            string logMessage = ErrorManager.GetLogMessage(DateTime.Now, exception);
                            this.pivSynchronizationCase.WriteFailureFile(logMessage);

                            throw;
                        }
                    };
                }
            }

            // Refreshes only when an action was actually run.
            if (action != null)
            {
                var operation = Forms.WaitFormOperation.Processing;
                ErrorManager.ExecuteAsynchronouslyLogAndWarn(this, action, operation);
                this.UpdateControl();
            }

            if (integrated)
            {
                // The browser form closes once data has been integrated.
                this.mainForm.Close();
            }
        }

        /// <summary>
        /// Disposes the designer container if one exists, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout and texts come from the resource file, the background is set to the system
        /// control colour, and the button click handlers are attached here.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TwoWayPivSynchronizationCaseControl));
            this.buttonIntegrateData = new Button();
            this.buttonDownloadData = new Button();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.flowLayoutPanelData = new FlowLayoutPanel();
            this.panel1 = new Panel();
            this.buttonNotifyDataRelease = new Button();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonIntegrateData
            // 
            resources.ApplyResources(this.buttonIntegrateData, "buttonIntegrateData");
            this.buttonIntegrateData.Name = "buttonIntegrateData";
            this.buttonIntegrateData.UseVisualStyleBackColor = true;
            this.buttonIntegrateData.Click += new EventHandler(this.HandleClickOnButtonIntegrateData);
            // 
            // buttonDownloadData
            // 
            resources.ApplyResources(this.buttonDownloadData, "buttonDownloadData");
            this.buttonDownloadData.Name = "buttonDownloadData";
            this.buttonDownloadData.UseVisualStyleBackColor = true;
            this.buttonDownloadData.Click += new EventHandler(this.HandleClickOnButtonDownloadData);
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.flowLayoutPanelData);
            this.flowLayoutPanel1.Controls.Add(this.panel1);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // flowLayoutPanelData
            // 
            resources.ApplyResources(this.flowLayoutPanelData, "flowLayoutPanelData");
            this.flowLayoutPanelData.MinimumSize = new Size(25, 25);
            this.flowLayoutPanelData.Name = "flowLayoutPanelData";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.buttonNotifyDataRelease);
            this.panel1.Controls.Add(this.buttonIntegrateData);
            this.panel1.Controls.Add(this.buttonDownloadData);
            this.panel1.Name = "panel1";
            // 
            // buttonNotifyDataRelease
            // 
            resources.ApplyResources(this.buttonNotifyDataRelease, "buttonNotifyDataRelease");
            this.buttonNotifyDataRelease.Name = "buttonNotifyDataRelease";
            this.buttonNotifyDataRelease.UseVisualStyleBackColor = true;
            this.buttonNotifyDataRelease.Click += new EventHandler(this.HandleClickOnButtonNotifyDataRelease);
            // 
            // TwoWayPivSynchronizationCaseControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "TwoWayPivSynchronizationCaseControl";
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private readonly Forms.CasesBrowserForm mainForm;
        private readonly BrirelioEngine engine;
        private readonly BrirelioCaseManager manager;
        private readonly TwoWayPivSynchronizationCase pivSynchronizationCase;
        private CaseDataUserControl caseDataUserControl;
        /// <summary>
        /// Counts the download panels already added and is where the next refresh starts.
        /// </summary>
        private int nbDownloadDataUserControls;

        private IContainer components;
        private Button buttonDownloadData;
        private Button buttonIntegrateData;
        private FlowLayoutPanel flowLayoutPanel1;
        private FlowLayoutPanel flowLayoutPanelData;
        private Panel panel1;
        private Button buttonNotifyDataRelease;
    }
}
