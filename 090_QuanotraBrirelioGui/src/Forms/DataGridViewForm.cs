using System.Drawing;
using System.Windows.Forms;

// Also compiled into 095 (BRIRELIO3), in its namespace and with its texts.
#if BRIRELIO3
namespace Quanotra.Brirelio3.Gui.Forms
#else
namespace Quanotra.Brirelio.Gui.Forms
#endif
{
	/// <summary>
	/// Shows rows (employees, codes, notifications) in a read-only grid.
	/// </summary>
	public class DataGridViewForm : Form
	{
		public DataGridViewForm(object dataSource)
		{
			this.Controls.Add (new DataGridView
			{
				Dock = DockStyle.Fill,
				ReadOnly = true,
				AllowUserToAddRows = false,
				AllowUserToDeleteRows = false,
				AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells,
				DataSource = dataSource,
			});
			this.Text = Resources.Texts.WindowTitle;
			this.ClientSize = new Size (800, 400);
			this.StartPosition = FormStartPosition.CenterParent;
			this.ShowInTaskbar = false;
		}

		public static void Show(IWin32Window owner, object dataSource)
		{
			using (var form = new DataGridViewForm (dataSource))
			{
				form.ShowDialog (owner);
			}
		}
	}
}
