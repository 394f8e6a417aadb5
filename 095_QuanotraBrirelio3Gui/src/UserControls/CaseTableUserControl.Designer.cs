namespace Quanotra.Brirelio3.Gui.UserControls {
	partial class CaseTableUserControl {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Code généré par le Concepteur de composants
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CaseTableUserControl));
			this.dataGridViewCases = new System.Windows.Forms.DataGridView();
			this.ColumnNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnEndReceiver = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnType = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnStartTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewCases)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridViewCases
			// 
			resources.ApplyResources(this.dataGridViewCases, "dataGridViewCases");
			this.dataGridViewCases.AllowUserToAddRows = false;
			this.dataGridViewCases.AllowUserToDeleteRows = false;
			this.dataGridViewCases.AllowUserToOrderColumns = true;
			this.dataGridViewCases.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.dataGridViewCases.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
			this.dataGridViewCases.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataGridViewCases.CausesValidation = false;
			this.dataGridViewCases.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnNumber,
            this.ColumnEndReceiver,
            this.ColumnType,
            this.ColumnStartTime,
            this.ColumnStatus});
			this.dataGridViewCases.MultiSelect = false;
			this.dataGridViewCases.Name = "dataGridViewCases";
			this.dataGridViewCases.ReadOnly = true;
			this.dataGridViewCases.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
			this.dataGridViewCases.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridViewCases.SelectionChanged += new System.EventHandler(this.HandleSelectionChangedOnDataGridViewCases);
			// 
			// ColumnNumber
			// 
			this.ColumnNumber.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.ColumnNumber.DataPropertyName = "ColumnNumber";
			resources.ApplyResources(this.ColumnNumber, "ColumnNumber");
			this.ColumnNumber.Name = "ColumnNumber";
			this.ColumnNumber.ReadOnly = true;
			// 
			// ColumnEndReceiver
			// 
			this.ColumnEndReceiver.DataPropertyName = "ColumnEndReceiver";
			resources.ApplyResources(this.ColumnEndReceiver, "ColumnEndReceiver");
			this.ColumnEndReceiver.Name = "ColumnEndReceiver";
			this.ColumnEndReceiver.ReadOnly = true;
			// 
			// ColumnType
			// 
			this.ColumnType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.ColumnType.DataPropertyName = "ColumnType";
			resources.ApplyResources(this.ColumnType, "ColumnType");
			this.ColumnType.Name = "ColumnType";
			this.ColumnType.ReadOnly = true;
			// 
			// ColumnStartTime
			// 
			this.ColumnStartTime.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.ColumnStartTime.DataPropertyName = "ColumnStartTime";
			resources.ApplyResources(this.ColumnStartTime, "ColumnStartTime");
			this.ColumnStartTime.Name = "ColumnStartTime";
			this.ColumnStartTime.ReadOnly = true;
			// 
			// ColumnStatus
			// 
			this.ColumnStatus.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.ColumnStatus.DataPropertyName = "ColumnStatus";
			resources.ApplyResources(this.ColumnStatus, "ColumnStatus");
			this.ColumnStatus.Name = "ColumnStatus";
			this.ColumnStatus.ReadOnly = true;
			// 
			// CaseTableUserControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.dataGridViewCases);
			this.Name = "CaseTableUserControl";
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewCases)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.DataGridView dataGridViewCases;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnNumber;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnEndReceiver;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnType;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnStartTime;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnStatus;
	}
}
