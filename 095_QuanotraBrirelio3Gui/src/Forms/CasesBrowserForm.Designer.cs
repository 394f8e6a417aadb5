using Quanotra.Brirelio3.Gui.UserControls;

namespace Quanotra.Brirelio3.Gui.Forms
{
    partial class CasesBrowserForm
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
            if (disposing && this.components != null)
            {
                this.components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CasesBrowserForm));
            this.splitContainerCases = new System.Windows.Forms.SplitContainer();
            this.caseTableUserControl1 = new CaseTableUserControl();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerCases)).BeginInit();
            this.splitContainerCases.Panel1.SuspendLayout();
            this.splitContainerCases.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerCases
            // 
            resources.ApplyResources(this.splitContainerCases, "splitContainerCases");
            this.splitContainerCases.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainerCases.CausesValidation = false;
            this.splitContainerCases.Name = "splitContainerCases";
            // 
            // splitContainerCases.Panel1
            // 
            resources.ApplyResources(this.splitContainerCases.Panel1, "splitContainerCases.Panel1");
            this.splitContainerCases.Panel1.Controls.Add(this.caseTableUserControl1);
            // 
            // splitContainerCases.Panel2
            // 
            resources.ApplyResources(this.splitContainerCases.Panel2, "splitContainerCases.Panel2");
            this.splitContainerCases.TabStop = false;
            // 
            // caseTableUserControl1
            // 
            resources.ApplyResources(this.caseTableUserControl1, "caseTableUserControl1");
            this.caseTableUserControl1.Name = "caseTableUserControl1";
            // 
            // menuStrip1
            // 
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1});
            this.menuStrip1.Name = "menuStrip1";
            // 
            // toolStripMenuItem1
            // 
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem2,
            this.toolStripMenuItem3,
            this.toolStripMenuItem4});
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            // 
            // toolStripMenuItem2
            // 
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Click += new System.EventHandler(this.HandleClickOnMenuAdvanced);
            // 
            // toolStripMenuItem3
            // 
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Click += new System.EventHandler(this.HandleClickOnMenuAbout);
            // 
            // toolStripMenuItem4
            // 
            resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Click += new System.EventHandler(this.HandleClickOnMenuClose);
            // 
            // CasesBrowserForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainerCases);
            this.Controls.Add(this.menuStrip1);
            this.Name = "CasesBrowserForm";
            this.FormClosing += this.HandleClosing;
            this.Load += new System.EventHandler(this.HandleFormLoad);
            this.splitContainerCases.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerCases)).EndInit();
            this.splitContainerCases.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
        private System.Windows.Forms.SplitContainer splitContainerCases;
        private CaseTableUserControl caseTableUserControl1;
    }
}
