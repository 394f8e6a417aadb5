/*
 * Runs a reachability check and then an interoperability check against the engine, using a second
 * operand the user types, and shows the returned values with an error icon beside each result box.
 * The constructor fills the fixed text, the first operand and the default second operand. Each
 * edit of the second operand enables the Test button only when the text parses and the check
 * accepts the value. Clicking Test builds both checks, hands their execution to WaitForm, logs any
 * failed check through the case manager, and then fills the text boxes and error providers from
 * those same two check objects.
 */
using Quanotra.Brirelio3.Engine;
using Quanotra.Brirelio3.Engine.Case;
using Quanotra.Brirelio3.Engine.Check;
using Quanotra.Brirelio3.Gui.Resources;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Quanotra.Brirelio3.Gui.Forms
{
    public class InteroperabilityCheckForm : Form
    {
        /// <summary>
        /// Passed to every check this form creates.
        /// </summary>
        private readonly BrirelioEngine engine;
        /// <summary>
        /// Used only to log failed checks.
        /// </summary>
        private readonly BrirelioCaseManager manager;

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label label7;
        private Button buttonOk;
        private Button buttonTest;
        private TextBox textBoxText;
        private TextBox textBoxOperand1;
        private TextBox textBoxOperand2;
        private TextBox textBoxResultText;
        private TextBox textBoxResultAddition;
        private TextBox textBoxResultSubstraction;
        private TextBox textBoxResultTime;
        private Label label8;
        private TextBox textBoxResult;
        private Label label9;
        private Label label10;
        private TextBox textBoxResultTextIsValid;
        private TextBox textBoxResultOperand1IsValid;
        /// <summary>
        /// Each result box has its own provider so each error icon can be shown or cleared on its
        /// own.
        /// </summary>
        private ErrorProvider errorTextIsValid;
        private ErrorProvider errorOperand1IsValid;
        private ErrorProvider errorResultText;
        private ErrorProvider errorResultAddition;
        private ErrorProvider errorResultSubstraction;
        private ErrorProvider errorResultTime;
        private ErrorProvider errorResult;

        public InteroperabilityCheckForm
            (BrirelioEngine engine,
            BrirelioCaseManager manager)
        {
            this.engine = engine;
            this.manager = manager;

            // Must run before the text assignments below, because the text boxes and the
            // TextChanged handler are created and wired here.
            this.InitializeComponent();

            // setup gui data

            this.textBoxText.Text = InteroperabilityCheck.TextValue;
            this.textBoxOperand1.Text = InteroperabilityCheck.Operand1Value.ToString();
            this.textBoxOperand2.Text = InteroperabilityCheck.Operand2DefaultValue.ToString();

            // TextChanged fires only when the text actually changes, so this call sets the button
            // state for the default value either way.
            this.UpdateButtonTest();
        }

        private void HandleTextChangedOnTextBoxOperand2
            (object sender,
            EventArgs e)
        {
            // Runs on every keystroke, so the button always reflects the current text.
            this.UpdateButtonTest();
        }

        private void HandleClickOnButtonTest
            (object sender,
            EventArgs e)
        {
            this.ExecuteInteroprabilityCheck();
        }

        private void ExecuteInteroprabilityCheck()
        {
            // Parsing here cannot fail in normal use, because the Test button is enabled only
            // after TryParse has succeeded on the same text.
            var operand2 = this.GetOperand2();

            // Both checks are created outside the lambda so their results can be read after the
            // wait form returns.
            var pingCheck = new PingCheck(this.engine);
            var interoperabilityCheck = new InteroperabilityCheck(this.engine, operand2);

            WaitForm.ExecuteAsynchronously(this, WaitFormOperation.Uploading, () =>
            {
                pingCheck.Execute();

                // A failure is logged and the run continues; nothing is rethrown to the caller.
                if (pingCheck.ErrorOccured)
                {
                    ErrorManager.LogFailedCheck(this.manager, pingCheck);
                }

                // execute (for real) only if ok
                if (pingCheck.IsSuccess)
                {
                    // If the ping fails, the interoperability check is never executed.
                    interoperabilityCheck.Execute();

                    if (interoperabilityCheck.ErrorOccured)
                    {
                        ErrorManager.LogFailedCheck(this.manager, interoperabilityCheck);
                    }
                }
            });

            // update gui
            this.UpdateTextBoxes(pingCheck, interoperabilityCheck);
            this.UpdateErrorProviders(pingCheck, interoperabilityCheck);
        }

        /// <summary>
        /// A ping error takes precedence over an interoperability error. In both error cases only
        /// the overall result box is written, so the other boxes keep the text from any previous
        /// run.
        /// </summary>
        private void UpdateTextBoxes(PingCheck ping, InteroperabilityCheck interoperability)
        {
            // service not reachable
            if (ping.ErrorOccured)
            {
                var soapErrorText = ping.Error.Message;
                var text = Texts.ErrorServiceNotReachable + "\n\n" + soapErrorText;
                this.textBoxResult.Text = text;
                return;
            }

            // not interoperable
            if (interoperability.ErrorOccured)
            {
                var soapErrorText = interoperability.Error.Message;
                var text = Texts.ErrorServiceNotInteroperable + "\n\n" + soapErrorText;
                this.textBoxResult.Text = text;
                return;
            }

            // Reached only when neither check reported an error.
            this.textBoxResultTextIsValid.Text = TextGenerator.GetSuccessOrErrorText(interoperability.IsTextCorrect);
            this.textBoxResultOperand1IsValid.Text = TextGenerator.GetSuccessOrErrorText(interoperability.IsOperand1Correct);
            this.textBoxResultText.Text = interoperability.ResultText;
            this.textBoxResultAddition.Text = interoperability.ResultAddition.ToString();
            this.textBoxResultSubstraction.Text = interoperability.ResultSubstraction.ToString();
            this.textBoxResultTime.Text = interoperability.ResultTime.ToString();
            this.textBoxResult.Text = TextGenerator.GetSuccessOrErrorText(interoperability.IsSuccess);
        }

        private void UpdateErrorProviders(PingCheck ping, InteroperabilityCheck interoperability)
        {
            bool errorOccured;

            // When either check failed, all seven providers are flagged, whatever the individual
            // values. For example, a failed ping marks every result box.
            errorOccured = ping.ErrorOccured || interoperability.ErrorOccured;
            this.errorResult.Update(this.textBoxResult, errorOccured || !interoperability.IsSuccess, Texts.Error);
            this.errorTextIsValid.Update(this.textBoxResultTextIsValid, errorOccured || !interoperability.IsTextCorrect, Texts.Error);
            this.errorOperand1IsValid.Update(this.textBoxResultOperand1IsValid, errorOccured || !interoperability.IsOperand1Correct, Texts.Error);
            this.errorResultText.Update(this.textBoxResultText, errorOccured || !interoperability.IsResultTextCorrect, Texts.Error);
            this.errorResultAddition.Update(this.textBoxResultAddition, errorOccured || !interoperability.IsResultAdditionCorrect, Texts.Error);
            this.errorResultSubstraction.Update(this.textBoxResultSubstraction, errorOccured || !interoperability.IsResultSubstractionCorrect, Texts.Error);
            this.errorResultTime.Update(this.textBoxResultTime, errorOccured || !interoperability.IsResultTimeCorrect, Texts.Error);
        }

        private void UpdateButtonTest()
        {
            var text = this.textBoxOperand2.Text;
            decimal value;

            // Empty or non-numeric text makes TryParse return false, so IsValidSecondOperand is
            // not called and the button stays disabled.
            var canParse = decimal.TryParse(text, out value);
            var isValidSecondOperand = canParse && InteroperabilityCheck.IsValidSecondOperand(value);

            this.buttonTest.Enabled = isValidSecondOperand;
        }

        private decimal GetOperand2()
        {
            // Throws on text that cannot be parsed. Both this and TryParse use the current
            // culture, so they accept the same input.
            return decimal.Parse(this.textBoxOperand2.Text);
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the seven error providers.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout, texts and icon padding come from the form's resources. buttonOk is both the
        /// accept button and the cancel button, so Enter and Escape both close the dialog with OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            var resources = new ComponentResourceManager(typeof(InteroperabilityCheckForm));
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label9 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.label6 = new Label();
            this.label7 = new Label();
            this.textBoxText = new TextBox();
            this.textBoxOperand1 = new TextBox();
            this.textBoxOperand2 = new TextBox();
            this.textBoxResultText = new TextBox();
            this.textBoxResultAddition = new TextBox();
            this.textBoxResultSubstraction = new TextBox();
            this.textBoxResultTime = new TextBox();
            this.label8 = new Label();
            this.textBoxResult = new TextBox();
            this.label10 = new Label();
            this.textBoxResultTextIsValid = new TextBox();
            this.textBoxResultOperand1IsValid = new TextBox();
            this.buttonOk = new Button();
            this.buttonTest = new Button();
            this.errorTextIsValid = new ErrorProvider(this.components);
            this.errorOperand1IsValid = new ErrorProvider(this.components);
            this.errorResultText = new ErrorProvider(this.components);
            this.errorResultAddition = new ErrorProvider(this.components);
            this.errorResultSubstraction = new ErrorProvider(this.components);
            this.errorResultTime = new ErrorProvider(this.components);
            this.errorResult = new ErrorProvider(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize) this.errorTextIsValid).BeginInit();
            ((ISupportInitialize) this.errorOperand1IsValid).BeginInit();
            ((ISupportInitialize) this.errorResultText).BeginInit();
            ((ISupportInitialize) this.errorResultAddition).BeginInit();
            ((ISupportInitialize) this.errorResultSubstraction).BeginInit();
            ((ISupportInitialize) this.errorResultTime).BeginInit();
            ((ISupportInitialize) this.errorResult).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.label9, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.label4, 0, 7);
            this.tableLayoutPanel1.Controls.Add(this.label5, 0, 8);
            this.tableLayoutPanel1.Controls.Add(this.label6, 0, 9);
            this.tableLayoutPanel1.Controls.Add(this.label7, 0, 10);
            this.tableLayoutPanel1.Controls.Add(this.textBoxText, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBoxOperand1, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.textBoxOperand2, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.textBoxResultText, 1, 7);
            this.tableLayoutPanel1.Controls.Add(this.textBoxResultAddition, 1, 8);
            this.tableLayoutPanel1.Controls.Add(this.textBoxResultSubstraction, 1, 9);
            this.tableLayoutPanel1.Controls.Add(this.textBoxResultTime, 1, 10);
            this.tableLayoutPanel1.Controls.Add(this.label8, 0, 12);
            this.tableLayoutPanel1.Controls.Add(this.textBoxResult, 1, 12);
            this.tableLayoutPanel1.Controls.Add(this.label10, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.textBoxResultTextIsValid, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.textBoxResultOperand1IsValid, 1, 5);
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
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.CausesValidation = false;
            this.label9.Name = "label9";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // textBoxText
            // 
            resources.ApplyResources(this.textBoxText, "textBoxText");
            this.textBoxText.Name = "textBoxText";
            this.textBoxText.ReadOnly = true;
            this.textBoxText.TabStop = false;
            // 
            // textBoxOperand1
            // 
            this.textBoxOperand1.CausesValidation = false;
            resources.ApplyResources(this.textBoxOperand1, "textBoxOperand1");
            this.textBoxOperand1.Name = "textBoxOperand1";
            this.textBoxOperand1.ReadOnly = true;
            this.textBoxOperand1.TabStop = false;
            // 
            // textBoxOperand2
            // 
            resources.ApplyResources(this.textBoxOperand2, "textBoxOperand2");
            this.textBoxOperand2.Name = "textBoxOperand2";
            this.textBoxOperand2.TextChanged += new EventHandler(this.HandleTextChangedOnTextBoxOperand2);
            // 
            // textBoxResultText
            // 
            resources.ApplyResources(this.textBoxResultText, "textBoxResultText");
            this.errorOperand1IsValid.SetIconPadding(this.textBoxResultText, (int) resources.GetObject("textBoxResultText.IconPadding"));
            this.errorResultTime.SetIconPadding(this.textBoxResultText, (int) resources.GetObject("textBoxResultText.IconPadding1"));
            this.errorResultText.SetIconPadding(this.textBoxResultText, (int) resources.GetObject("textBoxResultText.IconPadding2"));
            this.textBoxResultText.Name = "textBoxResultText";
            this.textBoxResultText.ReadOnly = true;
            this.textBoxResultText.TabStop = false;
            // 
            // textBoxResultAddition
            // 
            resources.ApplyResources(this.textBoxResultAddition, "textBoxResultAddition");
            this.errorOperand1IsValid.SetIconPadding(this.textBoxResultAddition, (int) resources.GetObject("textBoxResultAddition.IconPadding"));
            this.errorResultTime.SetIconPadding(this.textBoxResultAddition, (int) resources.GetObject("textBoxResultAddition.IconPadding1"));
            this.errorResultAddition.SetIconPadding(this.textBoxResultAddition, (int) resources.GetObject("textBoxResultAddition.IconPadding2"));
            this.textBoxResultAddition.Name = "textBoxResultAddition";
            this.textBoxResultAddition.ReadOnly = true;
            this.textBoxResultAddition.TabStop = false;
            // 
            // textBoxResultSubstraction
            // 
            resources.ApplyResources(this.textBoxResultSubstraction, "textBoxResultSubstraction");
            this.errorOperand1IsValid.SetIconPadding(this.textBoxResultSubstraction, (int) resources.GetObject("textBoxResultSubstraction.IconPadding"));
            this.errorResultTime.SetIconPadding(this.textBoxResultSubstraction, (int) resources.GetObject("textBoxResultSubstraction.IconPadding1"));
            this.errorResultSubstraction.SetIconPadding(this.textBoxResultSubstraction, (int) resources.GetObject("textBoxResultSubstraction.IconPadding2"));
            this.textBoxResultSubstraction.Name = "textBoxResultSubstraction";
            this.textBoxResultSubstraction.ReadOnly = true;
            this.textBoxResultSubstraction.TabStop = false;
            // 
            // textBoxResultTime
            // 
            resources.ApplyResources(this.textBoxResultTime, "textBoxResultTime");
            this.errorOperand1IsValid.SetIconPadding(this.textBoxResultTime, (int) resources.GetObject("textBoxResultTime.IconPadding"));
            this.errorResultTime.SetIconPadding(this.textBoxResultTime, (int) resources.GetObject("textBoxResultTime.IconPadding1"));
            this.textBoxResultTime.Name = "textBoxResultTime";
            this.textBoxResultTime.ReadOnly = true;
            this.textBoxResultTime.TabStop = false;
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // textBoxResult
            // 
            resources.ApplyResources(this.textBoxResult, "textBoxResult");
            this.errorOperand1IsValid.SetIconPadding(this.textBoxResult, (int) resources.GetObject("textBoxResult.IconPadding"));
            this.errorResultTime.SetIconPadding(this.textBoxResult, (int) resources.GetObject("textBoxResult.IconPadding1"));
            this.errorResult.SetIconPadding(this.textBoxResult, (int) resources.GetObject("textBoxResult.IconPadding2"));
            this.textBoxResult.Name = "textBoxResult";
            this.textBoxResult.ReadOnly = true;
            this.textBoxResult.TabStop = false;
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // textBoxResultTextIsValid
            // 
            resources.ApplyResources(this.textBoxResultTextIsValid, "textBoxResultTextIsValid");
            this.errorOperand1IsValid.SetIconPadding(this.textBoxResultTextIsValid, (int) resources.GetObject("textBoxResultTextIsValid.IconPadding"));
            this.errorResultTime.SetIconPadding(this.textBoxResultTextIsValid, (int) resources.GetObject("textBoxResultTextIsValid.IconPadding1"));
            this.errorTextIsValid.SetIconPadding(this.textBoxResultTextIsValid, (int) resources.GetObject("textBoxResultTextIsValid.IconPadding2"));
            this.textBoxResultTextIsValid.Name = "textBoxResultTextIsValid";
            this.textBoxResultTextIsValid.ReadOnly = true;
            this.textBoxResultTextIsValid.TabStop = false;
            // 
            // textBoxResultOperand1IsValid
            // 
            resources.ApplyResources(this.textBoxResultOperand1IsValid, "textBoxResultOperand1IsValid");
            this.errorOperand1IsValid.SetIconPadding(this.textBoxResultOperand1IsValid, (int) resources.GetObject("textBoxResultOperand1IsValid.IconPadding"));
            this.textBoxResultOperand1IsValid.Name = "textBoxResultOperand1IsValid";
            this.textBoxResultOperand1IsValid.ReadOnly = true;
            this.textBoxResultOperand1IsValid.TabStop = false;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonTest
            // 
            resources.ApplyResources(this.buttonTest, "buttonTest");
            this.buttonTest.Name = "buttonTest";
            this.buttonTest.UseVisualStyleBackColor = true;
            this.buttonTest.Click += new EventHandler(this.HandleClickOnButtonTest);
            // 
            // errorTextIsValid
            // 
            this.errorTextIsValid.BlinkRate = 1;
            this.errorTextIsValid.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            this.errorTextIsValid.ContainerControl = this;
            // 
            // errorOperand1IsValid
            // 
            this.errorOperand1IsValid.BlinkRate = 1;
            this.errorOperand1IsValid.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            this.errorOperand1IsValid.ContainerControl = this;
            // 
            // errorResultText
            // 
            this.errorResultText.BlinkRate = 1;
            this.errorResultText.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            this.errorResultText.ContainerControl = this;
            // 
            // errorResultAddition
            // 
            this.errorResultAddition.BlinkRate = 1;
            this.errorResultAddition.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            this.errorResultAddition.ContainerControl = this;
            // 
            // errorResultSubstraction
            // 
            this.errorResultSubstraction.BlinkRate = 1;
            this.errorResultSubstraction.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            this.errorResultSubstraction.ContainerControl = this;
            // 
            // errorResultTime
            // 
            this.errorResultTime.BlinkRate = 1;
            this.errorResultTime.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            this.errorResultTime.ContainerControl = this;
            // 
            // errorResult
            // 
            this.errorResult.BlinkRate = 1;
            this.errorResult.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            this.errorResult.ContainerControl = this;
            // 
            // InteroperabilityCheckForm
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonOk;
            this.Controls.Add(this.buttonTest);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InteroperabilityCheckForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize) this.errorTextIsValid).EndInit();
            ((ISupportInitialize) this.errorOperand1IsValid).EndInit();
            ((ISupportInitialize) this.errorResultText).EndInit();
            ((ISupportInitialize) this.errorResultAddition).EndInit();
            ((ISupportInitialize) this.errorResultSubstraction).EndInit();
            ((ISupportInitialize) this.errorResultTime).EndInit();
            ((ISupportInitialize) this.errorResult).EndInit();
            this.ResumeLayout(false);
        }
    }
}
