/*
 * Reads and writes a whole request or response body as a string, disposing the stream afterwards.
 */
using System.IO;
using System.Net;

namespace Quanotra
{
	public static class WebExtensions
	{
		public static string GetContent(this WebResponse source)
		{
			using (var stream = source.GetResponseStream ())
			{
				using (var reader = new StreamReader (stream))
				{
					return reader.ReadToEnd ();
				}
			}
		}

		public static void SetContent(this WebRequest source, string data)
		{
			using (var stream = source.GetRequestStream ())
			{
				using (var writer = new StreamWriter (stream))
				{
					// Disposing the writer flushes and closes the request stream, which must
					// happen before GetResponse is called.
					writer.Write (data);
				}
			}
		}
	}
}
