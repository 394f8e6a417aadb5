/*
 * An empty window whose constructor only runs designer setup.
 */
namespace Quanotra.XGen
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		public MainForm()
		{
			InitializeComponent ();
		}
	}
}
