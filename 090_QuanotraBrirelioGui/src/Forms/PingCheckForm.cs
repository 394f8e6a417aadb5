/*
 * Shows the outcome of a ping check in a small fixed dialog with a read-only time box, a result
 * box and an error icon on the time box. The Test button runs a new check for each version the
 * case manager lists, in order, and stops at the first version that fails. Each run sets
 * CurrentPing and then refreshes both boxes and the error icon from that ping. The second
 * constructor shows an existing ping's results without running a new one.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Quanotra.Brirelio.Engine.Case;
using Quanotra.Brirelio.Engine.Check;
using System.Windows.Forms;

namespace Quanotra.Brirelio.Gui.Forms
{
	public class PingCheckForm : Form
	{
		public PingCheckForm(BrirelioCaseManager manager)
		{
			this.manager = manager;
			this.InitializeComponent();

			// On Mono the two buttons are raised in z-order above the other controls.
			if (Quanotra.Runtime.IsMono())
			{
				this.buttonOk.BringToFront();
				this.buttonTest.BringToFront();
			}
		}

		/// <summary>
		/// Fills the boxes from a ping the caller supplies, so an earlier result can be shown again
		/// without contacting the engine.
		/// </summary>
		public PingCheckForm(BrirelioCaseManager manager, PingCheck ping)
			: this (manager)
		{
			this.CurrentPing = ping;

			this.UpdateMessages(ping);
			this.UpdateErrorProviders(ping);
		}

		public PingCheck CurrentPing { get; private set; }

		/// <summary>
		/// Example: with versions A, B and C, if B returns false then C is never tried, and the
		/// form keeps showing B's result.
		/// </summary>
		private void HandleClickOnButtonTest(object sender, EventArgs e)
		{
			foreach (var version in this.manager.Versions)
			{
				if (this.ExecutePingCheck(version) == false)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Builds an engine for the given version and runs a fresh ping through the wait form; a
		/// failed check is logged through ErrorManager inside the action. Returns true only when no
		/// error occurred and the ping reports success, which lets the caller continue to the next
		/// version.
		/// </summary>
		private bool ExecutePingCheck(BrirelioVersion version)
		{
			var engine = this.manager.EngineFactory.CreateEngine(version);
			
			var ping = this.CurrentPing = PingCheck.Create (engine);

			WaitForm.ExecuteAsynchronously(this, WaitFormOperation.Uploading,
			
				new Action (() =>
					{
						ping.Execute ();

						if (ping.ErrorOccured)
						{
							ErrorManager.LogFailedCheck(this.manager, ping);
						}
					}
				)
			);

			// The boxes are refreshed from the ping only after ExecuteAsynchronously has returned.
			this.UpdateMessages(ping);
			this.UpdateErrorProviders(ping);

			return ping.ErrorOccured == false && ping.IsSuccess == true;
		}

		private void UpdateMessages(PingCheck ping)
		{
			// When an error occurred, the time box is cleared rather than showing a time.
			if (ping.ErrorOccured)
			{
				this.textBoxTime.Text = string.Empty;
			}
			else
			{
				this.textBoxTime.Text = ping.ResultTime.ToString ();
			}
			
			this.textBoxResult.Text = TextGenerator.GetResultMessage(ping);
		}
		
		private void UpdateErrorProviders(PingCheck ping)
		{
			// An empty message is passed when the result time is correct; otherwise the time box
			// gets the request-expired message.
			if (ping.IsResultTimeCorrect == true)
			{
				this.errorTime.SetErrorEx (this.textBoxTime, string.Empty);
			}
			else
			{
				this.errorTime.SetErrorEx (this.textBoxTime, TextGenerator.GetRequestExpiredErrorMessage (ping));
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			var resources = new ComponentResourceManager(typeof(PingCheckForm));
			this.buttonTest = new Button();
			this.buttonOk = new Button();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.label1 = new Label();
			this.label2 = new Label();
			this.textBoxTime = new TextBox();
			this.textBoxResult = new TextBox();
			this.errorTime = new ErrorProvider(this.components);
			this.tableLayoutPanel1.SuspendLayout();
			((ISupportInitialize)this.errorTime).BeginInit();
			this.SuspendLayout();
			resources.ApplyResources(this.buttonTest, "buttonTest");
			this.buttonTest.Name = "buttonTest";
			this.buttonTest.UseVisualStyleBackColor = true;
			this.buttonTest.Click += new EventHandler(this.HandleClickOnButtonTest);
			this.buttonOk.DialogResult = DialogResult.OK;
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.textBoxTime, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.textBoxResult, 1, 1);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			resources.ApplyResources(this.textBoxTime, "textBoxTime");
			this.errorTime.SetIconPadding(this.textBoxTime, (int)resources.GetObject("textBoxTime.IconPadding"));
			this.textBoxTime.Name = "textBoxTime";
			this.textBoxTime.ReadOnly = true;
			this.textBoxTime.TabStop = false;
			resources.ApplyResources(this.textBoxResult, "textBoxResult");
			this.textBoxResult.Name = "textBoxResult";
			this.textBoxResult.ReadOnly = true;
			this.textBoxResult.TabStop = false;
			this.errorTime.BlinkRate = 1;
			this.errorTime.BlinkStyle = ErrorBlinkStyle.NeverBlink;
			this.errorTime.ContainerControl = this;
			this.AcceptButton = this.buttonOk;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonOk;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.buttonTest);
			this.Controls.Add(this.buttonOk);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PingCheckForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((ISupportInitialize)this.errorTime).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Supplies the version list and the engine factory that each test run uses.
		/// </summary>
		private readonly BrirelioCaseManager manager;
		private IContainer components;
		private Button buttonTest;
		private Button buttonOk;
		private TableLayoutPanel tableLayoutPanel1;
		private Label label1;
		private Label label2;
		private TextBox textBoxTime;
		private TextBox textBoxResult;
		private ErrorProvider errorTime;
	}
}
