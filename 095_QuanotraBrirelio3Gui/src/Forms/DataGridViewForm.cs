using Quanotra.Brirelio3.Gui.Resources;
using System.Drawing;
using System.Windows.Forms;

namespace Quanotra.Brirelio3.Gui.Forms
{
	/// <summary>
	/// Shows a table (notifications, LPP codes, employees, contributions) read-only in a dialog.
	/// </summary>
	public class DataGridViewForm : Form
	{
		public DataGridViewForm(object dataSource)
		{
			var grid = new DataGridView
			{
				Dock = DockStyle.Fill,
				ReadOnly = true,
				AllowUserToAddRows = false,
				AllowUserToDeleteRows = false,
				AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells,
				DataSource = dataSource
			};
			this.Controls.Add(grid);
			this.Text = Texts.WindowTitle;
			this.ClientSize = new Size(800, 400);
			this.StartPosition = FormStartPosition.CenterParent;
			this.ShowInTaskbar = false;
		}

		public static void Show(IWin32Window owner, object dataSource)
		{
			using (var form = new DataGridViewForm(dataSource))
			{
				form.ShowDialog(owner);
			}
		}
	}
}
