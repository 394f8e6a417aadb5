/*
 * Shows one EIV declaration case as a data panel plus three buttons: save the generated file to a
 * chosen path, open a fixed web address for upload, and finish the case. Which buttons are enabled
 * is worked out from the case's IsError, CurrentState and IsStateIsValidForFinish. This happens at
 * construction and again after each Finish attempt. After Finish, UpdateControl also refreshes the
 * data texts and passes the case to the main form's UpdateCaseData.
 */
using Quanotra.Brirelio3.Gui.Forms;
using Quanotra.Brirelio3.Gui.Resources;
using Quanotra.Brirelio3.Engine;
using Quanotra.Brirelio3.Engine.Case;
using Quanotra.Brirelio3.Engine.Data;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Quanotra.Brirelio3.Gui.UserControls
{
    public class EivDeclarationCaseControl : UserControl
    {
        private readonly CasesBrowserForm mainForm;
        private readonly EivDeclarationCase eivDeclarationCase;
        private CaseDataUserControl caseDataUserControl;

        private System.ComponentModel.IContainer components;
        private FlowLayoutPanel flowLayoutPanel1;
        private FlowLayoutPanel flowLayoutPanelData;
        private Panel panel1;
        private Button buttonSaveEivFile;
        private Button buttonUpload;
        private Button buttonFinish;

        /// <summary>
        /// Fixed address that the upload button hands to Process.Start; this control itself sends
        /// no file.
        /// </summary>
        private readonly Uri LoginBrirelioUri = new Uri("https://distributor.brirelio.ch/webapps/elm/SalaryDeclaration/20090803/");

        public EivDeclarationCaseControl(CasesBrowserForm mainForm, EivDeclarationCase eivDeclarationCase)
        {
            this.mainForm = mainForm;
            this.eivDeclarationCase = eivDeclarationCase;

            // InitializeDynamicComponents must come after InitializeComponent, because it adds the
            // case data control to flowLayoutPanelData, which InitializeComponent creates.
            InitializeComponent();
            InitializeDynamicComponents();
        }

        private void InitializeDynamicComponents()
        {
            this.InitializeCaseDataUserControl();
            UpdateButtonEnabledState();
        }

        private void InitializeCaseDataUserControl()
        {
            this.caseDataUserControl = new CaseDataUserControl(eivDeclarationCase);
            this.flowLayoutPanelData.Controls.Add(this.caseDataUserControl);
        }

        /// <summary>
        /// Refreshes the data texts, then the buttons from the case's current state, then hands the
        /// case to the main form.
        /// </summary>
        private void UpdateControl()
        {
            this.caseDataUserControl.UpdateTexts();
            this.UpdateButtonEnabledState();
            this.mainForm.UpdateCaseData(this.eivDeclarationCase);
        }

        private void UpdateButtonEnabledState()
        {
            bool caseWithoutError = !this.eivDeclarationCase.IsError;
            var caseState = this.eivDeclarationCase.CurrentState;

            // Upload is offered only in exactly the EivFileGenerated state, while saving the file stays
            // available for EivFileGenerated and every later state.
            bool isStateSaved = caseWithoutError && caseState == EivDeclarationCase.State.EivFileGenerated;
            // Relies on the State enum being ordered so that later states compare greater than
            // EivFileGenerated.
            bool isStateFinished = caseWithoutError && caseState >= EivDeclarationCase.State.EivFileGenerated;

            this.buttonUpload.Enabled = isStateSaved;
            this.buttonSaveEivFile.Enabled = isStateFinished;
            // Finish availability comes from the case alone and, unlike the other two buttons, is
            // not gated here on IsError.
            this.buttonFinish.Enabled = this.eivDeclarationCase.IsStateIsValidForFinish();
        }

        #region Events handler
        /// <summary>
        /// Nothing is copied when the dialog is not confirmed; otherwise the generated file is
        /// copied over any existing file at the chosen path. The dialog and the copy both run
        /// inside ErrorManager.ExecuteLogAndWarn, with this control as owner.
        /// </summary>
        private void HandleClickOnButtonSaveEivFile(Object sender, EventArgs e)
        {
            Action action = () =>
            {
                var cancel_saveData = this.GetSaveData();
                var saveDataExists = cancel_saveData.Item1;

                if (saveDataExists)
                {
                    var savedFilePath = this.eivDeclarationCase.EivFile.FullName;
                    var savePath = cancel_saveData.Item2;
                    File.Copy(sourceFileName: savedFilePath, destFileName: savePath, overwrite: true);
                }
            };

            ErrorManager.ExecuteLogAndWarn(this, action);
        }

        /// <summary>
        /// Item1 says whether the user confirmed with OK and Item2 holds the chosen name, which is
        /// read even on cancel, so callers must check Item1 first. The dialog is disposed before
        /// returning.
        /// </summary>
        private Tuple<bool, string> GetSaveData()
        {
            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            using (var fileDialog = this.GetSaveDialog(desktopPath: desktopPath))
            {
                DialogResult userInput = fileDialog.ShowDialog();

                bool inputOk = userInput == DialogResult.OK;
                string filepath = fileDialog.FileName;

                return Tuple.Create(inputOk, filepath);
            }
        }

        /// <summary>
        /// The suggested file name is the Id from the case's upload request data. The filter offers
        /// EIV and XML entries, both built from the Texts.File format. With AddExtension and
        /// DefaultExt set, a name typed without an extension gets one added.
        /// </summary>
        private SaveFileDialog GetSaveDialog(String desktopPath)
        {
            return new SaveFileDialog()
            {
                AddExtension = true,
                AutoUpgradeEnabled = true,
                DefaultExt = "eiv",
                FileName = this.eivDeclarationCase.GetUploadRequestData().Id,
                Filter = string.Format(Texts.File, " EIV") + "|*.eiv|" + string.Format(Texts.File, " XML") + "|*.xml",
                FilterIndex = 0,
                InitialDirectory = desktopPath,
                SupportMultiDottedExtensions = false,
                ValidateNames = true
            };
        }

        private void HandleClickOnButtonUpload(Object sender, EventArgs e)
        {
            Process.Start(this.LoginBrirelioUri.AbsoluteUri);
        }

        /// <summary>
        /// UpdateControl runs after ExecuteLogAndWarn returns, so the buttons and data reflect
        /// whatever state the case reached.
        /// </summary>
        private void HandleClickOnButtonFinish(Object sender, EventArgs e)
        {
            Action action = () => this.eivDeclarationCase.Finish();

            ErrorManager.ExecuteLogAndWarn(this, action);

            UpdateControl();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only the three button clicks are wired here; flowLayoutPanelData starts empty and
        /// receives the case data control afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EivDeclarationCaseControl));
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.flowLayoutPanelData = new FlowLayoutPanel();
            this.panel1 = new Panel();
            this.buttonSaveEivFile = new Button();
            this.buttonUpload = new Button();
            this.buttonFinish = new Button();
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
            this.flowLayoutPanelData.MinimumSize = new System.Drawing.Size(25, 25);
            this.flowLayoutPanelData.Name = "flowLayoutPanelData";
            //
            // panel1
            //
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.buttonSaveEivFile);
            this.panel1.Controls.Add(this.buttonUpload);
            this.panel1.Controls.Add(this.buttonFinish);
            this.panel1.Name = "panel1";
            //
            // buttonSaveEivFile
            //
            resources.ApplyResources(this.buttonSaveEivFile, "buttonSaveEivFile");
            this.buttonSaveEivFile.Name = "buttonSaveEivFile";
            this.buttonSaveEivFile.UseVisualStyleBackColor = true;
            this.buttonSaveEivFile.Click += new EventHandler(this.HandleClickOnButtonSaveEivFile);
            //
            // buttonUpload
            //
            resources.ApplyResources(this.buttonUpload, "buttonUpload");
            this.buttonUpload.Name = "buttonUpload";
            this.buttonUpload.UseVisualStyleBackColor = true;
            this.buttonUpload.Click += new EventHandler(this.HandleClickOnButtonUpload);
            //
            // buttonFinish
            //
            resources.ApplyResources(this.buttonFinish, "buttonFinish");
            this.buttonFinish.Name = "buttonFinish";
            this.buttonFinish.UseVisualStyleBackColor = true;
            this.buttonFinish.Click += new EventHandler(this.HandleClickOnButtonFinish);
            //
            // EivDeclarationCaseControl
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "EivDeclarationCaseControl";
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
