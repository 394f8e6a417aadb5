/*
 * Fixed-size About dialog with a read-only rich text box, a logo and one button that serves as
 * both accept and cancel. Clicking the logo opens a fixed web address, and clicking a link in the
 * text opens that link's text, both through Process.Start.
 */
using Quanotra.Brirelio3.Gui.Resources;
using System;
using System.Diagnostics;
using System.Windows.Forms;


namespace Quanotra.Brirelio3.Gui.Forms
{
	public class AboutForm : Form
	{
		public AboutForm()
		{
			this.InitializeComponent();
		}


		private void HandleClickOnPictureBoxLogo(object sender, EventArgs e)
		{
			Process.Start("http://www.brirelio.ch/");
		}


		private void HandleClickOnLink(object sender, LinkClickedEventArgs e)
		{
			Process.Start(e.LinkText);
		}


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
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
			this.richTextBox1 = new RichTextBox();
			this.pictureBoxLogo = new PictureBox();
			this.button1 = new Button();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).BeginInit();
			this.SuspendLayout();

			resources.ApplyResources(this.richTextBox1, "richTextBox1");
			this.richTextBox1.BackColor = System.Drawing.SystemColors.Control;
			this.richTextBox1.BorderStyle = BorderStyle.None;
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.LinkClicked += new LinkClickedEventHandler(this.HandleClickOnLink);

			resources.ApplyResources(this.pictureBoxLogo, "pictureBoxLogo");
			this.pictureBoxLogo.Image = Properties.Resources.brirelio;
			this.pictureBoxLogo.MinimumSize = new System.Drawing.Size(100, 50);
			this.pictureBoxLogo.Name = "pictureBoxLogo";
			this.pictureBoxLogo.TabStop = false;
			this.pictureBoxLogo.Click += new EventHandler(this.HandleClickOnPictureBoxLogo);

			resources.ApplyResources(this.button1, "button1");
			this.button1.DialogResult = DialogResult.OK;
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;

			this.AcceptButton = this.button1;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.button1;
			this.Controls.Add(this.button1);
			this.Controls.Add(this.richTextBox1);
			this.Controls.Add(this.pictureBoxLogo);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).EndInit();
			this.ResumeLayout(false);
		}


		private System.ComponentModel.IContainer components = null;
		private RichTextBox richTextBox1;
		private PictureBox pictureBoxLogo;
		private Button button1;
	}
}
