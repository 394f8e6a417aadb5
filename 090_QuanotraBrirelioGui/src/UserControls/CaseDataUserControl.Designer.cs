using Quanotra.Brirelio.Gui.Layouts;

namespace Quanotra.Brirelio.Gui.UserControls
{
	partial class CaseDataUserControl
	{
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

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CaseDataUserControl));
			this.flowLayoutPanel = new Quanotra.Brirelio.Gui.Layouts.TwoColumnFlowLayoutPanel();
            System.Windows.Forms.GroupBox groupBox1 = new System.Windows.Forms.GroupBox();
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

		#endregion

		private TwoColumnFlowLayoutPanel flowLayoutPanel;
	}
}
