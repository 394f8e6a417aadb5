namespace Quanotra.XGen
{
	partial class BrirelioSubstForm
	{
		System.Windows.Forms.Label label1;
		System.Windows.Forms.Label label2;

		System.Windows.Forms.RadioButton radioButtonSubst;
		System.Windows.Forms.RadioButton radioButtonNew;

		System.Windows.Forms.PictureBox pictureBox1;
		System.Windows.Forms.Button buttonCancel;
		System.Windows.Forms.Button buttonOk;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.RadioButton radioButtonSubstSpecific;
		private System.Windows.Forms.ComboBox comboBoxRequests;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose ();
			}

			base.Dispose (disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (BrirelioSubstForm));
			this.label1 = new System.Windows.Forms.Label ();
			this.label2 = new System.Windows.Forms.Label ();
			this.radioButtonSubst = new System.Windows.Forms.RadioButton ();
			this.radioButtonNew = new System.Windows.Forms.RadioButton ();
			this.pictureBox1 = new System.Windows.Forms.PictureBox ();
			this.buttonCancel = new System.Windows.Forms.Button ();
			this.buttonOk = new System.Windows.Forms.Button ();
			this.radioButtonSubstSpecific = new System.Windows.Forms.RadioButton ();
			this.comboBoxRequests = new System.Windows.Forms.ComboBox ();
			((System.ComponentModel.ISupportInitialize) (this.pictureBox1)).BeginInit ();
			this.SuspendLayout ();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point (13, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size (314, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Ce fichier de salaires a déjà été envoyé à brirelio avec succès.";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point (13, 34);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size (133, 13);
			this.label2.TabIndex = 1;
			this.label2.Text = "Que souhaitez-vous faire ?";
			// 
			// radioButtonSubst
			// 
			this.radioButtonSubst.AutoSize = true;
			this.radioButtonSubst.Checked = true;
			this.radioButtonSubst.Location = new System.Drawing.Point (13, 55);
			this.radioButtonSubst.Name = "radioButtonSubst";
			this.radioButtonSubst.Size = new System.Drawing.Size (296, 17);
			this.radioButtonSubst.TabIndex = 2;
			this.radioButtonSubst.TabStop = true;
			this.radioButtonSubst.Text = "&Substituer les dernières informations envoyées le {0} à {1}";
			this.radioButtonSubst.UseVisualStyleBackColor = true;
			// 
			// radioButtonNew
			// 
			this.radioButtonNew.AutoSize = true;
			this.radioButtonNew.Location = new System.Drawing.Point (13, 95);
			this.radioButtonNew.Name = "radioButtonNew";
			this.radioButtonNew.Size = new System.Drawing.Size (225, 17);
			this.radioButtonNew.TabIndex = 4;
			this.radioButtonNew.Text = "Envoyer toutes les informations à &nouveau";
			this.radioButtonNew.UseVisualStyleBackColor = true;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.pictureBox1.Image = global::Quanotra.XGen.Properties.Resources.brirelio;
			this.pictureBox1.Location = new System.Drawing.Point (12, 123);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size (84, 50);
			this.pictureBox1.TabIndex = 4;
			this.pictureBox1.TabStop = false;
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point (336, 150);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size (75, 23);
			this.buttonCancel.TabIndex = 6;
			this.buttonCancel.Text = "Annuler";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point (255, 150);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size (75, 23);
			this.buttonOk.TabIndex = 5;
			this.buttonOk.Text = "OK";
			this.buttonOk.UseVisualStyleBackColor = true;
			// 
			// radioButtonSubstSpecific
			// 
			this.radioButtonSubstSpecific.AutoSize = true;
			this.radioButtonSubstSpecific.Location = new System.Drawing.Point (13, 75);
			this.radioButtonSubstSpecific.Name = "radioButtonSubstSpecific";
			this.radioButtonSubstSpecific.Size = new System.Drawing.Size (164, 17);
			this.radioButtonSubstSpecific.TabIndex = 3;
			this.radioButtonSubstSpecific.TabStop = true;
			this.radioButtonSubstSpecific.Text = "Substituer un envoi particulier";
			this.radioButtonSubstSpecific.UseVisualStyleBackColor = true;
			this.radioButtonSubstSpecific.CheckedChanged += new System.EventHandler (this.radioButtonSubstSpecific_CheckedChanged);
			// 
			// comboBoxRequests
			// 
			this.comboBoxRequests.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxRequests.Location = new System.Drawing.Point (208, 75);
			this.comboBoxRequests.MaxDropDownItems = 12;
			this.comboBoxRequests.Name = "comboBoxRequests";
			this.comboBoxRequests.Size = new System.Drawing.Size (203, 21);
			this.comboBoxRequests.TabIndex = 7;
			this.comboBoxRequests.SelectedIndexChanged += new System.EventHandler (this.comboBoxRequests_SelectedIndexChanged);
			this.comboBoxRequests.Enter += new System.EventHandler (this.comboBoxRequests_Enter);
			// 
			// BrirelioSubstForm
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size (423, 185);
			this.Controls.Add (this.comboBoxRequests);
			this.Controls.Add (this.radioButtonSubstSpecific);
			this.Controls.Add (this.buttonOk);
			this.Controls.Add (this.buttonCancel);
			this.Controls.Add (this.pictureBox1);
			this.Controls.Add (this.radioButtonNew);
			this.Controls.Add (this.radioButtonSubst);
			this.Controls.Add (this.label2);
			this.Controls.Add (this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon) (resources.GetObject ("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BrirelioSubstForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Crésus Salaires - transmission brirelio";
			((System.ComponentModel.ISupportInitialize) (this.pictureBox1)).EndInit ();
			this.ResumeLayout (false);
			this.PerformLayout ();

		}
	}
}
