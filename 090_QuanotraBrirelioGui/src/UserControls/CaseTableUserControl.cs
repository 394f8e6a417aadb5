/*
 * Shows a set of cases in a read-only, single-selection grid backed by a DataTable whose view
 * sorts the newest start time first. SetCases unsubscribes from the previous cases, clears the two
 * row/case maps, builds a fresh table and subscribes to the new cases. When a subscribed case
 * changes, OnCaseChanged rewrites that case's start time and status cells, then calls AcceptData
 * if it is an AbstractOneWayCase. Grid selection changes are raised as this control's
 * SelectionChanged event, and SelectedCase maps the selected row back to its case.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Quanotra.Brirelio.Engine.Case;

namespace Quanotra.Brirelio.Gui.UserControls {
	
	/// <summary>
	/// Provides a view on cases, either selectable (for sending and receiving) or not (for answers).
	/// </summary>
	public partial class CaseTableUserControl : CaseSubscriptorUserControl {
	
		public CaseTableUserControl() {
			InitializeComponent();
		}
		
		/// <summary>
		/// The two dictionaries are inverses, filled together in GetDataSource and cleared together
		/// in SetCases; SelectedCase reads rowsToCases and UpdateCaseData reads casesToRows.
		/// </summary>
		IDictionary<DataRow, AbstractCase> rowsToCases = new Dictionary<DataRow, AbstractCase>();
		IDictionary<AbstractCase, DataRow> casesToRows = new Dictionary<AbstractCase, DataRow>();
		
		public event System.EventHandler SelectionChanged;
		
		/// <summary>
		/// Disabling clears the selection, so SelectedCase returns null while disabled.
		/// </summary>
		public bool Enabled {
			set { 
				this.dataGridViewCases.Enabled = value;
				if(! value) {
					this.dataGridViewCases.ClearSelection();
				}
			}
		}
		
		/// <summary>
		/// Returns null when no row is selected or the row has no DataRowView behind it.
		/// </summary>
		public AbstractCase SelectedCase {
			get {
				AbstractCase resultCase = null;
				var selectedRows = this.dataGridViewCases.SelectedRows;
				if(selectedRows.Count > 0) {
					var rowView = selectedRows[0].DataBoundItem as DataRowView;
					if(rowView != null) {
						resultCase = this.rowsToCases[rowView.Row];
					}
				}
				return resultCase;
			}
		}
		
		public IEnumerable<AbstractCase> Cases {
			get { return this.casesToRows.Keys; }
		}

		/// <summary>
		/// Unsubscribe reads Cases, which are the casesToRows keys, so it must run before the maps
		/// are cleared.
		/// </summary>
		public void SetCases(IEnumerable<AbstractCase> value)
		{
			this.Subscriptor.Unsubscribe(this.Cases);
			this.rowsToCases.Clear();
			this.casesToRows.Clear();
			this.dataGridViewCases.DataSource = this.GetDataSource (value);
			this.Subscriptor.Subscribe(value);
		}

		public void SetColumnHeadersHeighToAutoSize()
		{
			this.dataGridViewCases.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
		}
		
		/// <summary>
		/// Event handler for the case changed event.
		/// </summary>
		public void UpdateCaseData(AbstractCase useCase, CaseChangedEventArgs e)
		{
			DataRow row;
			if(this.casesToRows.TryGetValue(useCase, out row)) {
				var startTime = useCase.StartTime;
				// Each cell is written only when its value differs; the cast relies on
				// GetDataSource typing this column as DateTime.
				if((System.DateTime) row[Strings.ColumnStartTime] != startTime) {
					row[Strings.ColumnStartTime] = startTime;
				}
				var status = TextGenerator.GetStateText(e);
				if(row[Strings.ColumnStatus] as string != status) {
					row[Strings.ColumnStatus] = status;
				}
			}
		}

		protected override void OnCaseChanged(AbstractCase useCase, CaseChangedEventArgs e)
		{
			base.OnCaseChanged (useCase, e);
			this.UpdateCaseData (useCase, e);
			// Runs after the row update, so the grid already shows the new state.
			AcceptData (useCase);
		}
		
		private static void AcceptData(AbstractCase sender)
		{
			var oneWayCase = sender as AbstractOneWayCase;
			if(oneWayCase != null) {
				oneWayCase.AcceptData();
			}
		}
		
		DataTable GetDataSource(IEnumerable<AbstractCase> cases) {
			DataTable table = null;
			try {
				table = new DataTable();
				table.Columns.Add(Strings.ColumnAccountingPeriod, typeof(string));
				table.Columns.Add(Strings.ColumnDeclarationId, typeof(string));
				table.Columns.Add(Strings.ColumnCaseType, typeof(string));
				table.Columns.Add(Strings.ColumnReceiver, typeof(string));
				table.Columns.Add(Strings.ColumnStartTime, typeof(System.DateTime));
				table.Columns.Add(Strings.ColumnStatus, typeof(string));
				// The grid binds through this sorted view, which is why SelectedCase reads a
				// DataRowView instead of a row index.
				table.DefaultView.Sort = Strings.ColumnStartTime + " DESC";
				foreach(AbstractCase c in cases) {
					var row = table.NewRow();
					row[Strings.ColumnAccountingPeriod] = c.AccountingPeriod.ToString();
					row[Strings.ColumnDeclarationId] = c.DeclarationId;
					row[Strings.ColumnCaseType] = TextGenerator.GetCaseTypeString(c.Type);
					row[Strings.ColumnReceiver] = TextGenerator.DisplayName(c.Receiver);
					row[Strings.ColumnStartTime] = c.StartTime;
					row[Strings.ColumnStatus] = TextGenerator.GetStateText(c);
					table.Rows.Add(row);
					this.rowsToCases[row] = c;
					this.casesToRows[c] = row;
				}
			} catch(System.Exception) {
				// A partly built table is disposed before the exception is rethrown.
				if(table != null) {
					table.Dispose();
				}
				throw;
			}
			return table;
		}

		void HandleSelectionChangedOnDataGridViewCases(object sender, System.EventArgs e)
		{
			// Listeners receive this control as sender and null event arguments.
			if(this.SelectionChanged != null) {
				this.SelectionChanged(this, null);
			}
		}
		
		/// <summary>
		/// Each value matches a designer column's DataPropertyName, which binds table columns to
		/// grid columns; for example ColumnDeclarationId feeds "ColumnNumber".
		/// </summary>
		private static class Strings {
			public const string ColumnAccountingPeriod = "ColumnAccountingPeriod";
			public const string ColumnDeclarationId = "ColumnNumber";
			public const string ColumnCaseType = "ColumnType";
			public const string ColumnReceiver = "ColumnEndReceiver";
			public const string ColumnStartTime = "ColumnStartTime";
			public const string ColumnStatus = "ColumnStatus";
		}
	}	
}
