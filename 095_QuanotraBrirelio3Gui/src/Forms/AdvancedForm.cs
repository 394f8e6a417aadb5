/*
 * Dialog that offers two diagnostic checks. Each button opens PingCheckForm or
 * InteroperabilityCheckForm modally, owned by this form and given the engine and case manager that
 * this form received, and disposes that form once it closes.
 */
using Quanotra.Brirelio3.Engine;
using Quanotra.Brirelio3.Engine.Case;
using Quanotra.Brirelio3.Gui.Forms;
using Quanotra.Brirelio3.Gui.Resources;
using System;
using System.Windows.Forms;


namespace Quanotra.Brirelio3.Gui.Forms
{
	public class AdvancedForm : Form
	{
		public AdvancedForm(BrirelioEngine engine, BrirelioCaseManager manager)
		{
			// The engine and manager are stored before InitializeComponent and are read only by
			// the click handlers.
			this.engine = engine;
			this.manager = manager;

			this.InitializeComponent();
		}


		private void HandleClickOnButtonPingCheck(object sender, EventArgs e)
		{
			using (var form = new PingCheckForm(this.engine, this.manager))
			{
				form.ShowDialog(this);
			}
		}


		private void HandleClickOnButtonInteroperabilityCheck(object sender, EventArgs e)
		{
			using (var form = new InteroperabilityCheckForm(this.engine, this.manager))
			{
				form.ShowDialog(this);
			}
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
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedForm));
			this.buttonPingCheck = new Button();
			this.buttonInteroperabilityCheck = new Button();
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.button1 = new Button();
			this.SuspendLayout();

			resources.ApplyResources(this.buttonPingCheck, "buttonPingCheck");
			this.buttonPingCheck.Name = "buttonPingCheck";
			this.buttonPingCheck.UseVisualStyleBackColor = true;
			this.buttonPingCheck.Click += new EventHandler(this.HandleClickOnButtonPingCheck);

			resources.ApplyResources(this.buttonInteroperabilityCheck, "buttonInteroperabilityCheck");
			this.buttonInteroperabilityCheck.Name = "buttonInteroperabilityCheck";
			this.buttonInteroperabilityCheck.UseVisualStyleBackColor = true;
			this.buttonInteroperabilityCheck.Click += new EventHandler(this.HandleClickOnButtonInteroperabilityCheck);

			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";

			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";

			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";

			resources.ApplyResources(this.button1, "button1");
			this.button1.DialogResult = DialogResult.OK;
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;

			this.AcceptButton = this.button1;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.button1;
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonPingCheck);
			this.Controls.Add(this.buttonInteroperabilityCheck);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AdvancedForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}


		/// <summary>
		/// These objects are passed in from outside; Dispose releases only the designer components,
		/// not the engine or the manager.
		/// </summary>
		private readonly BrirelioEngine engine;
		private readonly BrirelioCaseManager manager;

		private System.ComponentModel.IContainer components = null;
		private Button buttonPingCheck;
		private Button buttonInteroperabilityCheck;
		private Label label1;
		private Label label2;
		private Label label3;
		private Button button1;
	}
}
