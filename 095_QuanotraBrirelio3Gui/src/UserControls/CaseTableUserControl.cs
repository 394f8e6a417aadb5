/*
 * Shows a sequence of cases in a read-only, full-row-select grid by rebuilding a DataTable each
 * time Cases is set, with the table's default view sorted newest start time first. Two
 * dictionaries built with the table map rows to cases and back, so SelectedCase can turn the
 * selected grid row into its case and UpdateCaseData can refresh one row in place. Grid selection
 * changes are re-raised as this control's SelectionChanged event. Cases must be set before
 * UpdateCaseData is called, since the dictionaries are first created there.
 */
using Quanotra.Brirelio3.Engine.Case;
using System;

using System.Collections.Generic;



using System.Windows.Forms;

using System.Data;

namespace Quanotra.Brirelio3.Gui.UserControls
{
	public
	partial class CaseTableUserControl : UserControl
	{

		public

		CaseTableUserControl
		(
		)

		{ InitializeComponent(
		); }


	public
		void

		SetColumnHeadersHeighToAutoSize
		(
		)

		{ this.dataGridViewCases.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize; }


// public properties ----------------------------------------------------------------------------------------------
public IEnumerable<AbstractCase> Cases {
set {
DataTable newDataSource = GetDataSource(value);
this.dataGridViewCases.DataSource = newDataSource;
}
}

public bool Enabled {
set {
this.dataGridViewCases.Enabled = value;
// Clearing the selection on disable makes SelectedCase return null afterwards.
if (!value)
{
this.dataGridViewCases.ClearSelection();
}
}
}

public event EventHandler SelectionChanged;

public AbstractCase SelectedCase {
get {
AbstractCase selectedCase = null;
DataGridViewSelectedRowCollection selectedRows = this.dataGridViewCases.SelectedRows;
if (selectedRows.Count > 0)
{
// The grid binds to the table's sorted default view, so each bound item is a DataRowView whose Row
// is the same DataRow key stored in rowsToCases, whatever its position on screen.
var rowView = selectedRows[0].DataBoundItem as DataRowView;
if (rowView != null)
{
selectedCase = this.rowsToCases[rowView.Row];
}
}
return selectedCase;
}
}

// private methods ------------------------------------------------------------------------------------------------

private DataTable GetDataSource(IEnumerable<AbstractCase> cases)
{
DataTable table = null;
try
			{
table = new DataTable();
table.Columns.Add(Strings.ColumnType, typeof(string));
table.Columns.Add(Strings.ColumnEndReceiver, typeof(string));
table.Columns.Add(Strings.ColumnBrirelioId, typeof(string));
table.Columns.Add(Strings.ColumnStartTime, typeof(DateTime));
table.Columns.Add(Strings.ColumnStatus, typeof(string));
// A case started at 11:00 shows above one started at 10:00, so grid row order differs from table
// row order.
table.DefaultView.Sort = Strings.ColumnStartTime + " DESC";
// Dictionaries to keep track of the assocation cases to table rows.
this.rowsToCases = new Dictionary<DataRow, AbstractCase>();
this.casesToRows = new Dictionary<AbstractCase, DataRow>();
DataRow row;
// A case listed twice gets two rows, but casesToRows keeps only the last one.
foreach (AbstractCase brirelioCase in cases)
				{
row = table.NewRow();
row[Strings.ColumnType] = TextGenerator.GetCaseTypeString(brirelioCase.Type);
row[Strings.ColumnEndReceiver] = TextGenerator.GetEndReceiverText(brirelioCase.EndReceiver);
row[Strings.ColumnBrirelioId] = brirelioCase.BrirelioId;
row[Strings.ColumnStartTime] = brirelioCase.StartTime;
row[Strings.ColumnStatus] = TextGenerator.GetStateText(brirelioCase);
table.Rows.Add(row);
this.rowsToCases[row] = brirelioCase;
this.casesToRows[brirelioCase] = row;
}
}
catch (Exception) {
// The half-built table is disposed and the exception rethrown, so the grid keeps its previous
// DataSource.
if (table != null)
				{
table.Dispose();
}
throw;
}
return table;
}

		void HandleSelectionChangedOnDataGridViewCases

	(
		object sender
		, EventArgs e
	) {
			EventHandler handler = this.SelectionChanged;
			if (handler != null)
			{
				// Subscribers get this control as sender and null, not EventArgs.Empty, as the
				// event args.
				handler(this, null);
			}
		}


public void UpdateCaseData(AbstractCase brirelioCase)
{
DataRow row;
this.casesToRows.TryGetValue(brirelioCase, out row);
// Cases not in the current table are ignored; only start time and status are refreshed, and a new
// start time moves the row within the sorted view.
if (row != null)
            {
row[Strings.ColumnStartTime] = brirelioCase.StartTime;
row[Strings.ColumnStatus] = TextGenerator.GetStateText(brirelioCase);
}
}

// private members ------------------------------------------------------------------------------------------------
private IDictionary<DataRow, AbstractCase> rowsToCases;
private IDictionary<AbstractCase, DataRow> casesToRows;

		private static class Strings
		{
public static readonly string ColumnType = "ColumnType";
public static readonly string ColumnEndReceiver = "ColumnEndReceiver";
/// <summary>
/// Holds "ColumnNumber", not "ColumnBrirelioId", because each table column name must equal the
/// DataPropertyName of a designer grid column, or the grid shows no value for that column.
/// </summary>
public static readonly string ColumnBrirelioId = "ColumnNumber";
public static readonly string ColumnStartTime = "ColumnStartTime";
public static readonly string ColumnStatus = "ColumnStatus";
}
}
}
