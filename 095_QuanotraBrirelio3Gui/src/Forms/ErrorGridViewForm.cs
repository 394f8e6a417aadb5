/*
 * Modal dialog that lists the notifications of a BrirelioException. The constructor builds the
 * designer layout, sets the label from the fault code, then binds a DataTable whose rows come from
 * the informations, warnings and errors in that order, each turned into four strings. The form
 * then resizes to fit the grid, up to a height limit.
 */
using Quanotra.Brirelio3.Engine.Data;
using Quanotra.Brirelio3.Gui.Resources;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace Quanotra.Brirelio3.Gui.Forms
{
	/// <summary>
	/// Modal grid with one row per notification of a BrirelioException: informations first, then
	/// warnings, then errors.
	/// </summary>
	public class ErrorGridViewForm : Form
	{
		public ErrorGridViewForm(BrirelioException brirelioException)
		{
			this.InitializeComponent();

			this.InitializeLabel(brirelioException);
			this.InitializeDataSource(brirelioException);
		}


		private void InitializeLabel(BrirelioException brirelioException)
		{
			string text = this.GetLabelText(brirelioException);
			this.labelText.Text = text;
		}


		private string GetLabelText(BrirelioException brirelioException)
		{
			string text = Texts.ErrorOccured;

			// Only NotAccepted, NotPlausible and NotValid are handled; each appends its sentence
			// after the common error text, and any other code throws NotImplementedException, so
			// construction fails.
			switch (brirelioException.Code)
			{
				case FaultCode.NotAccepted:
					text = text + " " + Texts.DataNotAcceptedSentence;
					break;
				case FaultCode.NotPlausible:
					text = text + " " + Texts.DataNotPlausibleSentence;
					break;
				case FaultCode.NotValid:
					text = text + " " + Texts.DataNotValidSentence;
					break;
				default:
					throw new NotImplementedException();
			}

			return text;
		}


		private void InitializeDataSource(BrirelioException brirelioException)
		{
			DataTable dataSource = this.GetDataSource(brirelioException);

			this.dataGridView1.DataSource = dataSource;

			// The chrome around the grid is added to the grid's preferred size; for example, a
			// form of 400x250 holding a 380x180 grid whose preferred size is 600x300 becomes
			// 620x370.
			Size preferred = this.dataGridView1.PreferredSize + (this.Size - this.dataGridView1.Size);

			// Caps the height at 500, so a grid preferring 800 gives a 500-high form and the grid
			// scrolls.
			if (preferred.Height > 500)
			{
				preferred.Height = 500;
			}

			this.Size = preferred;
		}


		private DataTable GetDataSource(BrirelioException brirelioException)
		{
			DataTable dataTable = null;

			// If building the table throws, the partly built table is disposed and the exception
			// is rethrown unchanged.
			try
			{
				dataTable = new DataTable();

				string type = Strings.ColumnType;
				string level = Strings.ColumnLevel;
				string code = Strings.ColumnCode;
				string description = Strings.ColumnDescription;

				// Column names equal the DataPropertyName of the designer columns, so the table
				// binds to those columns.
				dataTable.Columns.Add(type, typeof(string));
				dataTable.Columns.Add(level, typeof(string));
				dataTable.Columns.Add(code, typeof(string));
				dataTable.Columns.Add(description, typeof(string));

				foreach (var notification in this.GetNotifications(brirelioException))
				{
					DataRow row = dataTable.NewRow();

					// The list index order (type, level, code, description) is the order that
					// GetList produces.
					row[type] = notification[0];
					row[level] = notification[1];
					row[code] = notification[2];
					row[description] = notification[3];

					dataTable.Rows.Add(row);
				}
			}
			catch (Exception)
			{
				if (dataTable != null)
				{
					dataTable.Dispose();
				}

				throw;
			}

			return dataTable;
		}


		private IEnumerable<List<string>> GetNotifications(BrirelioException brirelioException)
		{
			var informations = brirelioException.Informations.Select(n => Tuple.Create(Texts.Information, n));
			var warnings = brirelioException.Warnings.Select(n => Tuple.Create(Texts.Warning, n));
			var errors = brirelioException.Errors.Select(n => Tuple.Create(Texts.Error, n));

			// The sequence is lazy and is enumerated once, by the foreach in GetDataSource.
			return informations.Concat(warnings).Concat(errors).Select(n => this.GetList(n.Item1, n.Item2));
		}


		private List<string> GetList(string type, Notification notification)
		{
			return new List<string>()
			{
				type,
				TextGenerator.GetLevelText(notification.Level),
				notification.Code,
				notification.Description
			};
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
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorGridViewForm));
			this.dataGridView1 = new DataGridView();
			this.ColumnType = new DataGridViewTextBoxColumn();
			this.ColumnLevel = new DataGridViewTextBoxColumn();
			this.ColumnCode = new DataGridViewTextBoxColumn();
			this.ColumnDescription = new DataGridViewTextBoxColumn();
			this.button1 = new Button();
			this.labelText = new Label();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.SuspendLayout();

			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.BackgroundColor = SystemColors.ControlLightLight;
			this.dataGridView1.Columns.AddRange(new DataGridViewColumn[]
			{
				this.ColumnType,
				this.ColumnLevel,
				this.ColumnCode,
				this.ColumnDescription
			});
			this.dataGridView1.MultiSelect = false;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ReadOnly = true;

			this.ColumnType.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			this.ColumnType.DataPropertyName = "ColumnType";
			resources.ApplyResources(this.ColumnType, "ColumnType");
			this.ColumnType.Name = "ColumnType";
			this.ColumnType.ReadOnly = true;

			this.ColumnLevel.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			this.ColumnLevel.DataPropertyName = "ColumnLevel";
			resources.ApplyResources(this.ColumnLevel, "ColumnLevel");
			this.ColumnLevel.Name = "ColumnLevel";
			this.ColumnLevel.ReadOnly = true;

			this.ColumnCode.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			this.ColumnCode.DataPropertyName = "ColumnCode";
			resources.ApplyResources(this.ColumnCode, "ColumnCode");
			this.ColumnCode.Name = "ColumnCode";
			this.ColumnCode.ReadOnly = true;

			this.ColumnDescription.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.ColumnDescription.DataPropertyName = "ColumnDescription";
			resources.ApplyResources(this.ColumnDescription, "ColumnDescription");
			this.ColumnDescription.Name = "ColumnDescription";
			this.ColumnDescription.ReadOnly = true;

			resources.ApplyResources(this.button1, "button1");
			this.button1.DialogResult = DialogResult.OK;
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;

			resources.ApplyResources(this.labelText, "labelText");
			this.labelText.Name = "labelText";

			this.AcceptButton = this.button1;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.button1;
			this.Controls.Add(this.labelText);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.dataGridView1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ErrorGridViewForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}


		private System.ComponentModel.IContainer components = null;
		private DataGridView dataGridView1;
		private Button button1;
		private Label labelText;
		private DataGridViewTextBoxColumn ColumnType;
		private DataGridViewTextBoxColumn ColumnLevel;
		private DataGridViewTextBoxColumn ColumnCode;
		private DataGridViewTextBoxColumn ColumnDescription;


		private static class Strings
		{
			/// <summary>
			/// These values must stay equal to the DataPropertyName set in InitializeComponent, or
			/// binding will no longer match the designer columns.
			/// </summary>
			public static readonly string ColumnType = "ColumnType";
			public static readonly string ColumnLevel = "ColumnLevel";
			public static readonly string ColumnCode = "ColumnCode";
			public static readonly string ColumnDescription = "ColumnDescription";
		}
	}
}
