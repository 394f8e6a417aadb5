/*
 * Kinds of work the wait form can describe in its message.
 */
namespace Quanotra.Brirelio.Gui.Forms
{
	public enum WaitFormOperation
	{
		Processing,
		Uploading,
		Downloading,
	}

}
