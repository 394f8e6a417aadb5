/*
 * Setup is empty; calling it runs the static constructor, which registers the imaging license key
 * once.
 */
namespace SwissQRInvoice.Generation.Internal
{
	using GrapeCity.Documents.Imaging;

	internal static class GrapeCityLicenseManager
	{
		static GrapeCityLicenseManager()
		{
			GcBitmap.SetLicenseKey("<GRAPECITY_LICENSE_KEY>");
		}

		public static void Setup()
		{
		}
	}
}
