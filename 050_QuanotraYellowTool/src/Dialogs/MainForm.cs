/*
 * A small manual-entry dialog that gathers operation, user ID, password, biller ID and one extra
 * argument, then runs AppEngine.Execute synchronously on the UI thread with no WaitForm.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quanotra.YellowTool.Dialogs
{
    public class MainForm : Form
    {
        public MainForm()
        {
            InitializeComponent ();
        }

        private void execute_Click(object sender, EventArgs e)
        {
            string[] args;

            // yb-upload ignores the biller ID box: the argument box holds the file path, and the
            // biller ID is read from its name. Other operations get the biller ID at args[3] and
            // the argument at args[4].
            if (this.operation.Text == "yb-upload")
            {
                args = new string[] {
                this.operation.Text, this.userId.Text, this.password.Text, this.argument.Text };
            }
            else
            {
                args = new string[] {
                this.operation.Text, this.userId.Text, this.password.Text, this.billerId.Text, this.argument.Text };
            }

            // Runs on the UI thread, so the dialog does not respond until Execute returns; null
            // means no progress text is shown.
            AppEngine.Execute (args, null);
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
            this.password = new System.Windows.Forms.MaskedTextBox ();
            this.billerId = new System.Windows.Forms.TextBox ();
            this.userId = new System.Windows.Forms.TextBox ();
            this.label1 = new System.Windows.Forms.Label ();
            this.label2 = new System.Windows.Forms.Label ();
            this.label3 = new System.Windows.Forms.Label ();
            this.operation = new System.Windows.Forms.ComboBox ();
            this.execute = new System.Windows.Forms.Button ();
            this.argument = new System.Windows.Forms.TextBox ();
            this.SuspendLayout ();
            // 
            // password
            // 
            this.password.Location = new System.Drawing.Point (91, 86);
            this.password.Name = "password";
            this.password.PasswordChar = '*';
            this.password.Size = new System.Drawing.Size (100, 20);
            this.password.TabIndex = 2;
            // 
            // billerId
            // 
            this.billerId.Location = new System.Drawing.Point (91, 13);
            this.billerId.Name = "billerId";
            this.billerId.Size = new System.Drawing.Size (169, 20);
            this.billerId.TabIndex = 0;
            // 
            // userId
            // 
            this.userId.Location = new System.Drawing.Point (91, 40);
            this.userId.Name = "userId";
            this.userId.Size = new System.Drawing.Size (100, 20);
            this.userId.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point (12, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size (43, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Biller ID";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point (12, 43);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size (43, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "User ID";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point (12, 89);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size (53, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Password";
            // 
            // operation
            // 
            this.operation.FormattingEnabled = true;
            this.operation.Items.AddRange (new object[] {
            "getprocessprotocollist",
            "getprocessprotocollist-archive",
            "getregistrationlist",
            "getregistrationlist-archive",
            ""});
            this.operation.Location = new System.Drawing.Point (91, 113);
            this.operation.Name = "operation";
            this.operation.Size = new System.Drawing.Size (169, 21);
            this.operation.TabIndex = 3;
            // 
            // execute
            // 
            this.execute.Location = new System.Drawing.Point (12, 216);
            this.execute.Name = "execute";
            this.execute.Size = new System.Drawing.Size (75, 23);
            this.execute.TabIndex = 5;
            this.execute.Text = "Execute";
            this.execute.UseVisualStyleBackColor = true;
            this.execute.Click += new System.EventHandler (this.execute_Click);
            // 
            // argument
            // 
            this.argument.Location = new System.Drawing.Point (91, 140);
            this.argument.Name = "argument";
            this.argument.Size = new System.Drawing.Size (169, 20);
            this.argument.TabIndex = 4;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size (272, 251);
            this.Controls.Add (this.execute);
            this.Controls.Add (this.operation);
            this.Controls.Add (this.label3);
            this.Controls.Add (this.label2);
            this.Controls.Add (this.label1);
            this.Controls.Add (this.userId);
            this.Controls.Add (this.argument);
            this.Controls.Add (this.billerId);
            this.Controls.Add (this.password);
            this.Name = "MainForm";
            this.Text = "Form1";
            this.ResumeLayout (false);
            this.PerformLayout ();
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MaskedTextBox password;
        private System.Windows.Forms.TextBox billerId;
        private System.Windows.Forms.TextBox userId;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox operation;
        private System.Windows.Forms.Button execute;
        private System.Windows.Forms.TextBox argument;
    }
}
