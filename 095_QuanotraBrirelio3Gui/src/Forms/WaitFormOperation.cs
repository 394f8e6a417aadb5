/*
 * Selects which progress message the wait dialog shows.
 */
namespace Quanotra.Brirelio3.Gui.Forms
{
		public enum WaitFormOperation {
				Processing, Uploading, Downloading
		}
}
