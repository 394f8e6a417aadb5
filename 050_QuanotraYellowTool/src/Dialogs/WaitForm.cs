/*
 * A progress window with a marquee bar and one label, whose text the background worker updates
 * through Message.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quanotra.YellowTool.Dialogs
{
    public class WaitForm : Form
    {
        public WaitForm()
        {
            this.InitializeComponent ();
        }

        public string Message
        {
            get
            {
                return this.label.Text;
            }
            // The setter marshals the assignment onto the UI thread with Invoke and waits for it
            // to finish, so the worker thread may call it.
            set
            {
                TextSetter d = () => { this.label.Text = value; };
                this.Invoke (d);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose ();
            }
            base.Dispose (disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (WaitForm));
            this.progressBar1 = new System.Windows.Forms.ProgressBar ();
            this.label = new System.Windows.Forms.Label ();
            this.SuspendLayout ();
            // 
            // progressBar1
            // 
            this.progressBar1.AccessibleDescription = null;
            this.progressBar1.AccessibleName = null;
            resources.ApplyResources (this.progressBar1, "progressBar1");
            this.progressBar1.BackgroundImage = null;
            this.progressBar1.Font = null;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.UseWaitCursor = true;
            // 
            // label
            // 
            this.label.AccessibleDescription = null;
            this.label.AccessibleName = null;
            resources.ApplyResources (this.label, "label");
            this.label.BackColor = System.Drawing.Color.Transparent;
            this.label.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.label.Font = null;
            this.label.Name = "label";
            this.label.UseWaitCursor = true;
            // 
            // WaitForm
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources (this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::Quanotra.YellowTool.Properties.Resources.install1;
            this.ControlBox = false;
            this.Controls.Add (this.label);
            this.Controls.Add (this.progressBar1);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WaitForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.UseWaitCursor = true;
            this.ResumeLayout (false);
            this.PerformLayout ();
        }

        private delegate void TextSetter();

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label;
    }
}
