namespace Quanotra.Brirelio.Gui.Forms
{
	partial class InteroperabilityCheckForm
	{
		private System.ComponentModel.IContainer components = null;
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InteroperabilityCheckForm));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.textBoxText = new System.Windows.Forms.TextBox();
			this.textBoxOperand1 = new System.Windows.Forms.TextBox();
			this.textBoxOperand2 = new System.Windows.Forms.TextBox();
			this.textBoxResultText = new System.Windows.Forms.TextBox();
			this.textBoxResultAddition = new System.Windows.Forms.TextBox();
			this.textBoxResultSubstraction = new System.Windows.Forms.TextBox();
			this.textBoxResultTime = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.textBoxResult = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.textBoxResultTextIsValid = new System.Windows.Forms.TextBox();
			this.textBoxResultOperand1IsValid = new System.Windows.Forms.TextBox();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonTest = new System.Windows.Forms.Button();
			this.errorTextIsValid = new System.Windows.Forms.ErrorProvider(this.components);
			this.errorOperand1IsValid = new System.Windows.Forms.ErrorProvider(this.components);
			this.errorResultText = new System.Windows.Forms.ErrorProvider(this.components);
			this.errorResultAddition = new System.Windows.Forms.ErrorProvider(this.components);
			this.errorResultSubstraction = new System.Windows.Forms.ErrorProvider(this.components);
			this.errorResultTime = new System.Windows.Forms.ErrorProvider(this.components);
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorTextIsValid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorOperand1IsValid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorResultText)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorResultAddition)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorResultSubstraction)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorResultTime)).BeginInit();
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
			this.textBoxOperand2.TextChanged += new System.EventHandler(this.HandleTextChangedOnTextBoxOperand2);
			// 
			// textBoxResultText
			// 
			resources.ApplyResources(this.textBoxResultText, "textBoxResultText");
			this.errorResultTime.SetIconPadding(this.textBoxResultText, ((int)(resources.GetObject("textBoxResultText.IconPadding"))));
			this.errorOperand1IsValid.SetIconPadding(this.textBoxResultText, ((int)(resources.GetObject("textBoxResultText.IconPadding1"))));
			this.errorResultText.SetIconPadding(this.textBoxResultText, ((int)(resources.GetObject("textBoxResultText.IconPadding2"))));
			this.textBoxResultText.Name = "textBoxResultText";
			this.textBoxResultText.ReadOnly = true;
			this.textBoxResultText.TabStop = false;
			// 
			// textBoxResultAddition
			// 
			resources.ApplyResources(this.textBoxResultAddition, "textBoxResultAddition");
			this.errorResultAddition.SetIconPadding(this.textBoxResultAddition, ((int)(resources.GetObject("textBoxResultAddition.IconPadding"))));
			this.errorResultTime.SetIconPadding(this.textBoxResultAddition, ((int)(resources.GetObject("textBoxResultAddition.IconPadding1"))));
			this.errorOperand1IsValid.SetIconPadding(this.textBoxResultAddition, ((int)(resources.GetObject("textBoxResultAddition.IconPadding2"))));
			this.textBoxResultAddition.Name = "textBoxResultAddition";
			this.textBoxResultAddition.ReadOnly = true;
			this.textBoxResultAddition.TabStop = false;
			// 
			// textBoxResultSubstraction
			// 
			resources.ApplyResources(this.textBoxResultSubstraction, "textBoxResultSubstraction");
			this.errorResultTime.SetIconPadding(this.textBoxResultSubstraction, ((int)(resources.GetObject("textBoxResultSubstraction.IconPadding"))));
			this.errorOperand1IsValid.SetIconPadding(this.textBoxResultSubstraction, ((int)(resources.GetObject("textBoxResultSubstraction.IconPadding1"))));
			this.errorResultSubstraction.SetIconPadding(this.textBoxResultSubstraction, ((int)(resources.GetObject("textBoxResultSubstraction.IconPadding2"))));
			this.textBoxResultSubstraction.Name = "textBoxResultSubstraction";
			this.textBoxResultSubstraction.ReadOnly = true;
			this.textBoxResultSubstraction.TabStop = false;
			// 
			// textBoxResultTime
			// 
			resources.ApplyResources(this.textBoxResultTime, "textBoxResultTime");
			this.errorResultTime.SetIconPadding(this.textBoxResultTime, ((int)(resources.GetObject("textBoxResultTime.IconPadding"))));
			this.errorOperand1IsValid.SetIconPadding(this.textBoxResultTime, ((int)(resources.GetObject("textBoxResultTime.IconPadding1"))));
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
			this.errorResultTime.SetIconPadding(this.textBoxResult, ((int)(resources.GetObject("textBoxResult.IconPadding"))));
			this.errorOperand1IsValid.SetIconPadding(this.textBoxResult, ((int)(resources.GetObject("textBoxResult.IconPadding1"))));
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
			this.errorResultTime.SetIconPadding(this.textBoxResultTextIsValid, ((int)(resources.GetObject("textBoxResultTextIsValid.IconPadding"))));
			this.errorOperand1IsValid.SetIconPadding(this.textBoxResultTextIsValid, ((int)(resources.GetObject("textBoxResultTextIsValid.IconPadding1"))));
			this.errorTextIsValid.SetIconPadding(this.textBoxResultTextIsValid, ((int)(resources.GetObject("textBoxResultTextIsValid.IconPadding2"))));
			this.textBoxResultTextIsValid.Name = "textBoxResultTextIsValid";
			this.textBoxResultTextIsValid.ReadOnly = true;
			this.textBoxResultTextIsValid.TabStop = false;
			// 
			// textBoxResultOperand1IsValid
			// 
			resources.ApplyResources(this.textBoxResultOperand1IsValid, "textBoxResultOperand1IsValid");
			this.errorOperand1IsValid.SetIconPadding(this.textBoxResultOperand1IsValid, ((int)(resources.GetObject("textBoxResultOperand1IsValid.IconPadding"))));
			this.textBoxResultOperand1IsValid.Name = "textBoxResultOperand1IsValid";
			this.textBoxResultOperand1IsValid.ReadOnly = true;
			this.textBoxResultOperand1IsValid.TabStop = false;
			// 
			// buttonOk
			// 
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.UseVisualStyleBackColor = true;
			// 
			// buttonTest
			// 
			resources.ApplyResources(this.buttonTest, "buttonTest");
			this.buttonTest.Name = "buttonTest";
			this.buttonTest.UseVisualStyleBackColor = true;
			this.buttonTest.Click += new System.EventHandler(this.HandleClickOnButtonTest);
			// 
			// errorTextIsValid
			// 
			this.errorTextIsValid.BlinkRate = 1;
			this.errorTextIsValid.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.errorTextIsValid.ContainerControl = this;
			// 
			// errorOperand1IsValid
			// 
			this.errorOperand1IsValid.BlinkRate = 1;
			this.errorOperand1IsValid.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.errorOperand1IsValid.ContainerControl = this;
			// 
			// errorResultText
			// 
			this.errorResultText.BlinkRate = 1;
			this.errorResultText.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.errorResultText.ContainerControl = this;
			// 
			// errorResultAddition
			// 
			this.errorResultAddition.BlinkRate = 1;
			this.errorResultAddition.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.errorResultAddition.ContainerControl = this;
			// 
			// errorResultSubstraction
			// 
			this.errorResultSubstraction.BlinkRate = 1;
			this.errorResultSubstraction.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.errorResultSubstraction.ContainerControl = this;
			// 
			// errorResultTime
			// 
			this.errorResultTime.BlinkRate = 1;
			this.errorResultTime.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.errorResultTime.ContainerControl = this;
			// 
			// InteroperabilityCheckForm
			// 
			this.AcceptButton = this.buttonOk;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonOk;
			this.Controls.Add(this.buttonTest);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InteroperabilityCheckForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorTextIsValid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorOperand1IsValid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorResultText)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorResultAddition)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorResultSubstraction)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorResultTime)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonTest;
		private System.Windows.Forms.TextBox textBoxText;
		private System.Windows.Forms.TextBox textBoxOperand1;
		private System.Windows.Forms.TextBox textBoxOperand2;
		private System.Windows.Forms.TextBox textBoxResultText;
		private System.Windows.Forms.TextBox textBoxResultAddition;
		private System.Windows.Forms.TextBox textBoxResultSubstraction;
		private System.Windows.Forms.TextBox textBoxResultTime;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox textBoxResult;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox textBoxResultTextIsValid;
		private System.Windows.Forms.TextBox textBoxResultOperand1IsValid;
		private System.Windows.Forms.ErrorProvider errorTextIsValid;
		private System.Windows.Forms.ErrorProvider errorOperand1IsValid;
		private System.Windows.Forms.ErrorProvider errorResultText;
		private System.Windows.Forms.ErrorProvider errorResultAddition;
		private System.Windows.Forms.ErrorProvider errorResultSubstraction;
		private System.Windows.Forms.ErrorProvider errorResultTime;
	}
}
