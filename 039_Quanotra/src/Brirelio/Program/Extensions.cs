using System.Windows.Forms;

namespace Quanotra.Brirelio.Program
{
	public static class Extensions
	{
		/// <summary>
		/// Shows the form as a dialog owned by the payroll program's window.
		/// </summary>
		public static DialogResult ShowWin32OwnedDialog(Form form, IWin32Window owner)
		{
			return form.ShowDialog (owner);
		}
	}
}
