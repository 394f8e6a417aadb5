/*
 * Runs a connectivity check through the engine when the test button is pressed and shows the
 * outcome in two read-only text boxes. ExecutePingCheck builds a PingCheck and runs it under
 * WaitForm.ExecuteAsynchronously. If the check raised an error, it is logged through ErrorManager
 * with the case manager. Once that call returns, the same check goes to UpdateTextBoxes and
 * UpdateErrorProviders, which read ErrorOccured, IsSuccess and ResultTime.
 */
using Quanotra.Brirelio3.Gui.Forms;
using Quanotra.Brirelio3.Gui.Resources;
using Quanotra.Brirelio3.Engine;
using Quanotra.Brirelio3.Engine.Check;
using Quanotra.Brirelio3.Engine.Case;
using System;
using System.Windows.Forms;
using Quanotra.Brirelio3.ToolBox;

namespace Quanotra.Brirelio3.Gui.Forms
{
    public class PingCheckForm : Form
    {
        private readonly BrirelioEngine engine;
        private readonly BrirelioCaseManager manager;

        private System.ComponentModel.IContainer components;
        private Button buttonTest;
        private Button buttonOk;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        private Label label2;
        private TextBox textBoxTime;
        private TextBox textBoxResult;
        private ErrorProvider errorTime;
        private ErrorProvider errorResult;

        public PingCheckForm(BrirelioEngine engine, BrirelioCaseManager manager)
        {
            this.engine = engine;
            this.manager = manager;

            InitializeComponent();

            // tableLayoutPanel1 is added to Controls before both buttons, which puts it in front
            // of them in the z-order; on Mono the buttons are moved in front of it.
            if (Tools.IsMono())
            {
                this.buttonOk.BringToFront();
                this.buttonTest.BringToFront();
            }
        }

        private void HandleClickOnButtonTest(Object sender, EventArgs e)
        {
            this.ExecutePingCheck();
        }

        private void ExecutePingCheck()
        {
            var pingCheck = new PingCheck(engine: this.engine);

            WaitForm.ExecuteAsynchronously(this, WaitFormOperation.Uploading, () =>
            {
                pingCheck.Execute();
                if (pingCheck.ErrorOccured)
                {
                    ErrorManager.LogFailedCheck(manager: this.manager, check: pingCheck);
                }
            });

            this.UpdateTextBoxes(pingCheck);
            this.UpdateErrorProviders(pingCheck);
        }

        /// <summary>
        /// Picks one of three outcomes. A raised error clears the time and shows the not-reachable
        /// text, two line breaks and the exception message. A run with no error but no success
        /// clears the time and shows only that text. Otherwise the time and the success text are
        /// shown.
        /// </summary>
        private void UpdateTextBoxes(PingCheck ping)
        {
            if (ping.ErrorOccured)
            {
                this.textBoxTime.Text = "";
                this.textBoxResult.Text = Texts.ErrorServiceNotReachable + "\n\n" + ping.Error.Message;
            }
            else if (!ping.IsSuccess)
            {
                this.textBoxTime.Text = "";
                this.textBoxResult.Text = Texts.ErrorServiceNotReachable;
            }
            else
            {
                this.textBoxTime.Text = ping.ResultTime.ToString();
                this.textBoxResult.Text = Texts.Success;
            }
        }

        private void UpdateErrorProviders(PingCheck ping)
        {
            // Both providers get the same flag, so the time box is marked whenever the result box
            // is, including when the check raised an error.
            bool isNotOk = ping.ErrorOccured || !ping.IsSuccess;
            this.errorResult.Update(this.textBoxResult, isNotOk, Texts.Error);
            this.errorTime.Update(this.textBoxTime, isNotOk, Texts.Error);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The OK button is both AcceptButton and CancelButton, so Enter and Escape both close the
        /// form with DialogResult.OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PingCheckForm));
            this.buttonTest = new Button();
            this.buttonOk = new Button();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.label1 = new Label();
            this.label2 = new Label();
            this.textBoxTime = new TextBox();
            this.textBoxResult = new TextBox();
            this.errorTime = new ErrorProvider(this.components);
            this.errorResult = new ErrorProvider(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorResult)).BeginInit();
            this.SuspendLayout();
            //
            // buttonTest
            //
            resources.ApplyResources(this.buttonTest, "buttonTest");
            this.buttonTest.Name = "buttonTest";
            this.buttonTest.UseVisualStyleBackColor = true;
            this.buttonTest.Click += new EventHandler(this.HandleClickOnButtonTest);
            //
            // buttonOk
            //
            this.buttonOk.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            //
            // tableLayoutPanel1
            //
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.textBoxTime, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBoxResult, 1, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            //
            // label2
            //
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            //
            // textBoxTime
            //
            resources.ApplyResources(this.textBoxTime, "textBoxTime");
            this.errorResult.SetIconPadding(this.textBoxTime, ((int)(resources.GetObject("textBoxTime.IconPadding"))));
            this.errorTime.SetIconPadding(this.textBoxTime, ((int)(resources.GetObject("textBoxTime.IconPadding1"))));
            this.textBoxTime.Name = "textBoxTime";
            this.textBoxTime.ReadOnly = true;
            this.textBoxTime.TabStop = false;
            //
            // textBoxResult
            //
            resources.ApplyResources(this.textBoxResult, "textBoxResult");
            this.errorResult.SetIconPadding(this.textBoxResult, ((int)(resources.GetObject("textBoxResult.IconPadding"))));
            this.textBoxResult.Name = "textBoxResult";
            this.textBoxResult.ReadOnly = true;
            this.textBoxResult.TabStop = false;
            //
            // errorTime
            //
            this.errorTime.BlinkRate = 1;
            this.errorTime.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            this.errorTime.ContainerControl = this;
            //
            // errorResult
            //
            this.errorResult.BlinkRate = 1;
            this.errorResult.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            this.errorResult.ContainerControl = this;
            //
            // PingCheckForm
            //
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
            ((System.ComponentModel.ISupportInitialize)(this.errorTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorResult)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
