/*
 * Reads embedded assembly resources under a fixed name prefix, either as text or as raw bytes.
 */
namespace SwissQRInvoice.Generation.Internal
{
	using System.IO;
	using System.Reflection;

	public static class Resources
	{
		public static string GetString(string key)
		{
			// An unknown key gives a null stream, and the reader constructor then throws.
			using (var stream = typeof(Resources).GetTypeInfo().Assembly.GetManifestResourceStream("SwissQRInvoice.Generation.Resources." + key))
			using (var reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}

		public static byte[] GetBinary(string key)
		{
			using (var stream = typeof(Resources).GetTypeInfo().Assembly.GetManifestResourceStream("SwissQRInvoice.Generation.Resources." + key))
			using (var reader = new BinaryReader(stream))
			{
				// Reads the whole resource in one call, using the stream's length cast to int.
				return reader.ReadBytes((int)stream.Length);
			}
		}
	}
}
