/*
 * Immutable value holding what MailClient needs to attach a file: the path it opens read-only, the
 * file name sent with it, and its MIME type.
 */
using System.IO;
using System.Net.Mail;


namespace Quanotra.Net
{
	/// <summary>
	/// Une pièce-jointe à un e-mail.
	/// </summary>
	public struct FileAttachment
	{
		public FileAttachment(string path, string name, string mime)
		{
			this.path = path;
			this.name = name;
			this.mime = mime;
		}


		public string					Path				{ get { return this.path; } }
		public string					Name				{ get { return this.name; } }
		public string					MimeType			{ get { return this.mime; } }

		
		/// <summary>
		/// A default instance leaves all three fields null.
		/// </summary>
		private readonly string			path;
		private readonly string			name;
		private readonly string			mime;
	}
}
