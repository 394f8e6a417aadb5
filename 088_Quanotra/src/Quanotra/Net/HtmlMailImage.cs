/*
 * Immutable value describing an image embedded in an HTML mail; DefineHtmlBody adds each one as a
 * base64 linked resource whose ContentId matches a "cid:" reference in the HTML.
 */
using System.IO;
using System.Net.Mail;


namespace Quanotra.Net
{
	/// <summary>
	/// Une image faisant partie d'un e-mail en HTML.
	/// </summary>
	public struct HtmlMailImage
	{
		/// <summary>
		/// For a local image found in the body, path and content id are the same string, because
		/// its reference is rewritten to "cid:" plus that path.
		/// </summary>
		public HtmlMailImage(string path, string cid, string mime)
		{
			this.path = path;
			this.cid  = cid;
			this.mime = mime;
		}


		public string Path				{ get { return this.path; } }
		public string ContentId			{ get { return this.cid; } }
		public string MimeType			{ get { return this.mime; } }


		private readonly string			path;
		private readonly string			cid;
		private readonly string			mime;
	}
}
