using System.Windows.Forms;

namespace Quanotra.Brirelio.Gui.Forms
{
	/// <summary>
	/// A form which has a Win32 owner.
	/// </summary>
	public interface IWin32OwnedForm
	{
		/// <summary>
		/// Gets or sets the Win32 owner.
		/// </summary>
		/// <value>The Win32 owner.</value>
		IWin32Window Win32Owner
		{
			// Set by the code showing the form, which uses it as the Win32 owner window.
			get ;
			set;
		}
	}
}
