/*
 * Shows one declaration case as a column of data panels above three action buttons: a case
 * summary, the upload request/response pair, and one panel per download request/response pair. The
 * buttons are enabled or disabled from the case's own state checks. Each click runs a case
 * operation through ErrorManager, then UpdateControl refreshes the texts, appends panels for
 * downloads that appeared since the last refresh, re-reads the button states and passes the case
 * to the main form. The constructor must call InitializeComponent before
 * InitializeDynamicComponents, because the data panel and buttons used here are created there. A
 * successful integration closes the main form.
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
    public class TwoWayPivDeclarationCaseControl : UserControl
    {
        public TwoWayPivDeclarationCaseControl(Forms.CasesBrowserForm mainForm, BrirelioEngine engine, BrirelioCaseManager manager, TwoWayPivDeclarationCase pivDeclarationCase)
        {
            this.mainForm = mainForm;
            this.engine = engine;
            this.manager = manager;
            this.pivDeclarationCase = pivDeclarationCase;

            // Starting at zero makes the first InitializeDownloadDataUserControls call add a panel
            // for every download the case already holds.
            this.nbDownloadDataUserControls = 0;

            this.InitializeComponent();
            this.InitializeDynamicComponents();
        }

        private void InitializeDynamicComponents()
        {
            this.InitializeCaseDataUserControls();
            this.InitializeUploadDataUserControl();
            this.InitializeDownloadDataUserControls();

            // Button states are set last, from the case state as it stands when the control is
            // built.
            this.UpdateButtonEnableState();
        }

        private void InitializeCaseDataUserControls()
        {
            // Kept in a field because UpdateControl calls UpdateTexts on it; the upload and
            // download panels are not kept.
            this.caseDataUserControl = new CaseDataUserControl(this.pivDeclarationCase);
            this.flowLayoutPanelData.Controls.Add(this.caseDataUserControl);
        }

        private void InitializeUploadDataUserControl()
        {
            // The upload panel is built only here, so later refreshes do not rebuild it.
            UploadRequest uploadRequestData = this.pivDeclarationCase.GetUploadRequestData();
            UploadResponse uploadResponseData = this.pivDeclarationCase.GetUploadResponseData();

            UploadDataUserControl uploadDataControl = new UploadDataUserControl(uploadRequestData, uploadResponseData);
            this.flowLayoutPanelData.Controls.Add(uploadDataControl);
        }

        private void InitializeDownloadDataUserControls()
        {
            // The two collections are read in parallel: the response at index i is shown with
            // request i, so there must be at least as many responses as requests, or the indexer
            // throws.
            ReadOnlyCollection<DownloadRequest> downloadRequestData = this.pivDeclarationCase.GetDownloadRequestData();
            ReadOnlyCollection<DownloadResponse> downloadResponseData = this.pivDeclarationCase.GetDownloadResponseData();

            int nbDownloadData = downloadRequestData.Count;
            // Starts at the number of panels already shown, so only new downloads are appended.
            // Example: 2 shown and the case now has 3 requests, so only i = 2 runs, one panel is
            // added and the count becomes 3. Nothing is ever removed here.
            for (int i = this.nbDownloadDataUserControls; i < nbDownloadData; ++i)
            {
                DownloadRequest downloadRequestDatum = downloadRequestData[i];
                DownloadResponse downloadResponseDatum = downloadResponseData[i];

                DownloadDataUserControl downloadDataControl = new DownloadDataUserControl(downloadRequestDatum, downloadResponseDatum);
                this.flowLayoutPanelData.Controls.Add(downloadDataControl);
            }

            // Remembered so the next refresh resumes from this index.
            this.nbDownloadDataUserControls = nbDownloadData;
        }

        /// <summary>
        /// Runs after a button action: texts first, then new download panels, then button states,
        /// and last the main form is told the case changed.
        /// </summary>
        private void UpdateControl()
        {
            this.caseDataUserControl.UpdateTexts();
            this.InitializeDownloadDataUserControls();
            this.UpdateButtonEnableState();
        
            this.mainForm.UpdateCaseData(this.pivDeclarationCase);
        }

        private void UpdateButtonEnableState()
        {
            this.buttonNotifyDataRelease.Enabled = this.pivDeclarationCase.IsStateValidForDataRelease();
            this.buttonDownloadData.Enabled = this.pivDeclarationCase.IsStateValidForDownload();
            // One button serves both integration and reintegration; the click handler uses the
            // case state to choose between them.
            this.buttonIntegrateData.Enabled = this.pivDeclarationCase.IsStateValidForIntegration()
                                            || this.pivDeclarationCase.IsStateValidForReintegration();
        }

        private void HandleClickOnButtonNotifyDataRelease(object sender, EventArgs e)
        {
            Action action = () =>
            {
                this.pivDeclarationCase.NotifyThatDataHasBeenReleased();
            };

            // Unlike download and integration, no wait-form operation is passed here.
            ErrorManager.ExecuteLogAndWarn(this, action);
            this.UpdateControl();
        }

        private void HandleClickOnButtonDownloadData(object sender, EventArgs e)
        {
            Action action = () =>
            {
                try
                {
                    // On failure the log message is written to the case's failure file, and the
                    // exception is rethrown so ErrorManager still logs and warns.
                    this.pivDeclarationCase.DownloadData(this.engine);
                }
                catch (Exception exception)
                {
                    string logMessage = ErrorManager.GetLogMessage(DateTime.Now, exception);
                    this.pivDeclarationCase.WriteFailureFile(logMessage);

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
            // Stays null when nothing should run: a test case, or a reintegration prompt the user
            // cancels. No refresh follows then.
            Action action = null;

            // Captured by the lambdas and set only after the case calls return without throwing;
            // it is read once ExecuteAsynchronouslyLogAndWarn has returned.
            bool integrated = false;

            // Test cases are never integrated; the user only gets a message.
            if (this.pivDeclarationCase.GetUploadRequestData().IsTestCase)
            {
                string message = Texts.DataIntegrationNotPossibleTestText;
                string caption = Texts.DataIntegrationNotPossibleTestCaption;

                MessageBox.Show(this, message, caption, MessageBoxButtons.OK);
            }
            else if (this.pivDeclarationCase.CurrentState == TwoWayPivDeclarationCase.State.DataDownloaded)
            {
                // First integration: Finish is called only if IntegrateData did not throw.
                action = () =>
                {
                    try
                    {
                        this.pivDeclarationCase.IntegrateData(this.manager);
                        this.pivDeclarationCase.Finish();

                        integrated = true;
                    }
                    catch (Exception exception)
                    {
                        string logMessage = ErrorManager.GetLogMessage(DateTime.Now, exception);
                        this.pivDeclarationCase.WriteFailureFile(logMessage);

                        throw;
                    }
                };
            }
            else
            {
                // Any other state is treated as already integrated, and reintegration runs only
                // after the user confirms with OK.
                string message = Texts.DataAlreadyIntegratedText;
                string caption = Texts.DataAlreadyIntegratedCaption;
                DialogResult result = MessageBox.Show(this, message, caption, MessageBoxButtons.OKCancel);

                if (result == DialogResult.OK)
                {
                    action = () =>
                    {
                        try
                        {
                            // Unlike the first integration, Finish is not called after
                            // reintegration.
                            this.pivDeclarationCase.ReintegrateData(this.manager);

                            integrated = true;
                        }
                        catch (Exception exception)
                        {
                            string logMessage = ErrorManager.GetLogMessage(DateTime.Now, exception);
                            this.pivDeclarationCase.WriteFailureFile(logMessage);

                            throw;
                        }
                    };
                }
            }

            if (action != null)
            {
                var operation = Forms.WaitFormOperation.Processing;
                ErrorManager.ExecuteAsynchronouslyLogAndWarn(this, action, operation);
                this.UpdateControl();
            }

            if (integrated)
            {
                // The case browser closes after a successful integration, even though
                // UpdateControl has just run.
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
        /// Sizes, positions and texts come from the resource file. Layout stays suspended while the
        /// panels are filled, and the three buttons are wired to their click handlers here.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TwoWayPivDeclarationCaseControl));
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.flowLayoutPanelData = new FlowLayoutPanel();
            this.panel1 = new Panel();
            this.buttonNotifyDataRelease = new Button();
            this.buttonIntegrateData = new Button();
            this.buttonDownloadData = new Button();
            this.flowLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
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
            // TwoWayPivDeclarationCaseControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "TwoWayPivDeclarationCaseControl";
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
        private readonly TwoWayPivDeclarationCase pivDeclarationCase;
        private CaseDataUserControl caseDataUserControl;
        /// <summary>
        /// Number of download panels already in flowLayoutPanelData, which is the index the next
        /// refresh starts from.
        /// </summary>
        private int nbDownloadDataUserControls;

        private IContainer components;
        private FlowLayoutPanel flowLayoutPanel1;
        private FlowLayoutPanel flowLayoutPanelData;
        private Button buttonDownloadData;
        private Button buttonIntegrateData;
        private Panel panel1;
        private Button buttonNotifyDataRelease;
    }
}
