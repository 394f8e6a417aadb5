namespace Quanotra.Brirelio3.Gui.Forms
{
		partial class WaitForm
		{
				private System.ComponentModel.IContainer components;
				private System.Windows.Forms.ProgressBar progressBar;
				private System.Windows.Forms.PictureBox pictureBox1;
				private System.Windows.Forms.TextBox textBoxMessage;

				protected override void Dispose(bool disposing)
				{
						if (disposing && (this.components != null))
						{
								this.components.Dispose();
						}
						base.Dispose(disposing);
				}

				private void InitializeComponent()
				{
						System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaitForm));
						this.progressBar = new System.Windows.Forms.ProgressBar();
						this.pictureBox1 = new System.Windows.Forms.PictureBox();
						this.textBoxMessage = new System.Windows.Forms.TextBox();
						((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
						this.SuspendLayout();
						// 
						// progressBar
						// 
						resources.ApplyResources(this.progressBar, "progressBar");
						this.progressBar.Name = "progressBar";
						this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
						// 
						// pictureBox1
						// 
						resources.ApplyResources(this.pictureBox1, "pictureBox1");
						this.pictureBox1.Image = global::Quanotra.Brirelio3.Gui.Properties.Resources.brirelio;
						this.pictureBox1.Name = "pictureBox1";
						this.pictureBox1.TabStop = false;
						// 
						// textBoxMessage
						// 
						resources.ApplyResources(this.textBoxMessage, "textBoxMessage");
						this.textBoxMessage.BackColor = System.Drawing.SystemColors.Control;
						this.textBoxMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
						this.textBoxMessage.CausesValidation = false;
						this.textBoxMessage.Name = "textBoxMessage";
						this.textBoxMessage.ReadOnly = true;
						this.textBoxMessage.TabStop = false;
						// 
						// WaitForm
						// 
						resources.ApplyResources(this, "$this");
						this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
						this.ControlBox = false;
						this.Controls.Add(this.textBoxMessage);
						this.Controls.Add(this.pictureBox1);
						this.Controls.Add(this.progressBar);
						this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
						this.MinimizeBox = false;
						this.Name = "WaitForm";
						this.ShowIcon = false;
						this.ShowInTaskbar = false;
						((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
						this.ResumeLayout(false);
						this.PerformLayout();
				}
		}
}
