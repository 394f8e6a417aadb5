namespace Quanotra.Brirelio3.Gui.Forms
{
    partial class CaseCreationForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CaseCreationForm));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonCreate = new System.Windows.Forms.Button();
            this.checkBoxSubstitutionEnabled = new System.Windows.Forms.CheckBox();
            this.caseTableUserControl1 = new Quanotra.Brirelio3.Gui.UserControls.CaseTableUserControl();
            this.labeledValueUserControlDataReleaseRequired = new Quanotra.Brirelio3.Gui.UserControls.LabeledValueUserControl();
            this.labeledValueUserControlTestCase = new Quanotra.Brirelio3.Gui.UserControls.LabeledValueUserControl();
            this.labeledValueUserControlEndReceiver = new Quanotra.Brirelio3.Gui.UserControls.LabeledValueUserControl();
            this.labeledValueUserControlCaseType = new Quanotra.Brirelio3.Gui.UserControls.LabeledValueUserControl();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.HandleClickOnButtonCancel);
            // 
            // buttonCreate
            // 
            resources.ApplyResources(this.buttonCreate, "buttonCreate");
            this.buttonCreate.Name = "buttonCreate";
            this.buttonCreate.UseVisualStyleBackColor = true;
            this.buttonCreate.Click += new System.EventHandler(this.HandleClickOnButtonCreate);
            // 
            // checkBoxSubstitutionEnabled
            // 
            resources.ApplyResources(this.checkBoxSubstitutionEnabled, "checkBoxSubstitutionEnabled");
            this.checkBoxSubstitutionEnabled.Name = "checkBoxSubstitutionEnabled";
            this.checkBoxSubstitutionEnabled.UseVisualStyleBackColor = true;
            this.checkBoxSubstitutionEnabled.CheckedChanged += new System.EventHandler(this.HandleCheckedChangedOnCheckBoxSubstitution);
            // 
            // caseTableUserControl1
            // 
            resources.ApplyResources(this.caseTableUserControl1, "caseTableUserControl1");
            this.caseTableUserControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.caseTableUserControl1.Name = "caseTableUserControl1";
            // 
            // labeledValueUserControlDataReleaseRequired
            // 
            resources.ApplyResources(this.labeledValueUserControlDataReleaseRequired, "labeledValueUserControlDataReleaseRequired");
            this.labeledValueUserControlDataReleaseRequired.Name = "labeledValueUserControlDataReleaseRequired";
            // 
            // labeledValueUserControlTestCase
            // 
            resources.ApplyResources(this.labeledValueUserControlTestCase, "labeledValueUserControlTestCase");
            this.labeledValueUserControlTestCase.Name = "labeledValueUserControlTestCase";
            // 
            // labeledValueUserControlEndReceiver
            // 
            resources.ApplyResources(this.labeledValueUserControlEndReceiver, "labeledValueUserControlEndReceiver");
            this.labeledValueUserControlEndReceiver.Name = "labeledValueUserControlEndReceiver";
            // 
            // labeledValueUserControlCaseType
            // 
            resources.ApplyResources(this.labeledValueUserControlCaseType, "labeledValueUserControlCaseType");
            this.labeledValueUserControlCaseType.Name = "labeledValueUserControlCaseType";
            // 
            // CaseCreationForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.caseTableUserControl1);
            this.Controls.Add(this.checkBoxSubstitutionEnabled);
            this.Controls.Add(this.labeledValueUserControlDataReleaseRequired);
            this.Controls.Add(this.labeledValueUserControlTestCase);
            this.Controls.Add(this.labeledValueUserControlEndReceiver);
            this.Controls.Add(this.labeledValueUserControlCaseType);
            this.Controls.Add(this.buttonCreate);
            this.Controls.Add(this.buttonCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CaseCreationForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.HandleFormLoad);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonCreate;
        private UserControls.LabeledValueUserControl labeledValueUserControlCaseType;
        private UserControls.LabeledValueUserControl labeledValueUserControlEndReceiver;
        private UserControls.LabeledValueUserControl labeledValueUserControlTestCase;
        private UserControls.LabeledValueUserControl labeledValueUserControlDataReleaseRequired;
        private System.Windows.Forms.CheckBox checkBoxSubstitutionEnabled;
        private UserControls.CaseTableUserControl caseTableUserControl1;
    }
}
