using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net;
using System.Text;


namespace Quanotra.Net
{
	/// <summary>
	/// Cette classe génère un e-mail HTML ou Texte et l'envoie.
	/// </summary>
	public class MailClient<T> : System.IDisposable
		where T : MailClient<T>, new ()
	{
		/// <summary>
		/// Constructeur.
		/// </summary>
		public MailClient()
		{
			this.encoding = Encoding.Default;
			this.message  = new MailMessage();
			this.streams  = new List<Stream>();
			this.client   = new SmtpClient();
			this.credentials = new CredentialCache();
		}

		/// <summary>
		/// Définit le serveur d'envoi.
		/// 
		/// Pour Orange: "smtp.orange.fr", port: 587
		/// </summary>
		/// <param name="server">Nom du serveur</param>
		/// <param name="port">Port de destination</param>
		public void DefineSmtpServer(string server, int port)
		{
			this.client.Host = server;
			this.client.Port = port;

			// EnableSsl is only set for port 587 and is never set back, so reusing one client on
			// another port keeps SSL on.
			this.client.DeliveryMethod = SmtpDeliveryMethod.Network;

			if (port == 587)
			{
				this.client.EnableSsl = true;
			}
		}

		/// <summary>
		/// Définit les credentials à utiliser pour envoyer le courrier.
		/// En général, il s'agit d'un utilisateur et d'un mot de passe.
		/// </summary>
		/// <param name="username">Nom d'utilisateur</param>
		/// <param name="password">Mot de passe</param>
		public void DefineCredentials(string username, string password)
		{
			// Turning off default credentials comes first, so that the given user and password are
			// the ones sent.
			this.client.UseDefaultCredentials = false;
			this.client.Credentials = new NetworkCredential(username, password) as ICredentialsByHost;
		}

		/// <summary>
		/// Envoie l'e-mail.
		/// </summary>
		public void Send()
		{
			this.client.Send(this.message);
		}

		/// <summary>
		/// Efface tout le contenu du message, afin de réemployer la classe.
		/// </summary>
		public void ClearMessage()
		{
			// The SMTP client and its settings stay in place; only the message and the open file
			// streams are dropped.
			this.Close();
		}

		/// <summary>
		/// Définit l'expéditeur.
		/// </summary>
		/// <param name="address">Nom de l'expéditeur</param>
		public void DefineFrom(string address)
		{
			this.message.From = new MailAddress(address, null, this.encoding);
		}

		/// <summary>
		/// Définit le sujet de l'e-mail.
		/// </summary>
		/// <param name="subject">Sujet</param>
		public void DefineSubject(string subject)
		{
			this.message.Subject = subject;
			this.message.SubjectEncoding = this.encoding;
		}

		/// <summary>
		/// Définit le contenu de l'e-mail, qui ne contient que du texte sans image.
		/// </summary>
		/// <param name="body">Contenu du message</param>
		public void DefineBody(string body)
		{
			// Text uses Encoding.Default, which may differ from the UTF-8 used for the HTML view.
			var av = AlternateView.CreateAlternateViewFromString(body, Encoding.Default, "text/plain");
			this.message.AlternateViews.Add(av);
		}

		/// <summary>
		/// Définit le contenu HTML de l'e-mail.
		/// </summary>
		/// <param name="stream">Flux HTML</param>
		public void DefineHtmlBody(Stream stream)
		{
			// The stream is not tracked in streams, so Close does not close it itself.
			var av = new AlternateView(stream, "text/html; charset=UTF-8");
			this.message.AlternateViews.Add(av);
		}

		/// <summary>
		/// Définit le contenu HTML de l'e-mail.
		/// </summary>
		/// <param name="source">Texte source</param>
		/// <param name="images">Une liste d'images</param>
		public void DefineHtmlBody(string source, params HtmlMailImage[] images)
		{
			this.DefineHtmlBody (source, images as System.Collections.Generic.IEnumerable<HtmlMailImage>);
		}
		
		public void DefineHtmlBody(string body, System.Collections.Generic.IEnumerable<HtmlMailImage> images)
		{
			var localImages = new List<HtmlMailImage>();

			int pos = -1;

			while (true)
			{
				// Only the exact text img src=" is found; single quotes, extra spaces or other
				// attribute orders are skipped.
				pos = body.IndexOf("img src=\"", pos+1);
				if (pos < 0)
				{
					//	Tous les liens vers les images locales ont été convertis en téléchargement
					//	d'attachments.
					break;
				}

				// 9 is the length of img src=", so start is the first character of the link.
				var start = pos + 9;
				var end = body.IndexOf('"', start);

				// If no closing quote follows, end is -1 and Substring throws.
				var name = body.Substring(start, end-start);
				// Links already starting with "cid:" refer to images passed in through the images
				// parameter and are left as they are.
				if (name.StartsWith("cid:"))
				{
					//	Il s'agit bien d'un lien correct.
					pos = end + 1;
					continue;
				}

				//	Il s'agit d'un lien vers un fichier images local ou sur Internet.
				if (!name.StartsWith("http"))
				{
					//	Il s'agit d'un lien vers une image locale, il faut
					//	préfixer son nom par 'cid:'.
					body = body.Substring(0, start) + "cid:" + body.Substring(start);
					end += "cid:".Length;
					// GetExtension gives ".PNG" for "logo.PNG", which lowercases to ".png".
					var ext = Path.GetExtension(name).ToLowerInvariant();

					// The file path is also used as the content id, so the body ends up with
					// "cid:" followed by the local path.
					if (!File.Exists(name))
					{
						throw new ArgumentException("Image pas trouvée: " + name);
					}
				
					var mime = GetImageMimeType(ext);
					if (mime == null)
					{
						throw new ArgumentException("Nom d'image incorrect, extension non reconnue: " + name);
					}

					// A path linked twice adds two resources with the same content id.
					localImages.Add(new HtmlMailImage(name, name, mime));
				}

				pos = end + 1;
			}

			// EncodeHtmlText runs after the scan, so the paths written into the cid links go
			// through the entity rules too.
			var alt = AlternateView.CreateAlternateViewFromString(EncodeHtmlText(body), Encoding.UTF8, "text/html");

			if (images != null)
			{
				// Images from the caller are added after those found in the body, with no check
				// for duplicate content ids.
				localImages.AddRange(images);
			}

			foreach (HtmlMailImage image in localImages)
			{
				alt.LinkedResources.Add(
					new LinkedResource(image.Path, image.MimeType)
					{
						ContentId = image.ContentId,
						TransferEncoding = System.Net.Mime.TransferEncoding.Base64
					});
			}

			this.message.AlternateViews.Add(alt);
		}

		/// <summary>
		/// Ajoute un destinataire principal à l'e-mail.
		/// </summary>
		/// <param name="address">Adresse</param>
		public void AddTo(string address)
		{
			this.message.To.Add(new MailAddress(address, null, this.encoding));
		}

		/// <summary>
		/// Ajoute un destinataire CC à l'e-mail.
		/// </summary>
		/// <param name="address">Adresse</param>
		public void AddCC(string address)
		{
			this.message.CC.Add(new MailAddress(address, null, this.encoding));
		}

		/// <summary>
		/// Ajoute un destinataire BCC à l'e-mail.
		/// </summary>
		/// <param name="address">Adresse</param>
		public void AddBcc(string address)
		{
			this.message.Bcc.Add(new MailAddress(address, null, this.encoding));
		}

		/// <summary>
		/// Ajoute un texte en pièce-jointe.
		/// </summary>
		/// <param name="text">Le texte</param>
		/// <param name="name">Le nom de fichier</param>
		public void AddTextAttachment(string text, string name)
		{
			var attach = Attachment.CreateAttachmentFromString(text, name, this.encoding, "text/plain");
			this.message.Attachments.Add(attach);
		}

		/// <summary>
		/// Ajoute un fichier en pièce-jointe.
		/// </summary>
		/// <param name="path">Chemin du fichier</param>
		/// <param name="name">Nom de fichier utilisé pour l'envoi</param>
		/// <param name="mediaType">Type de media</param>
		public void AddFileAttachment(string path, string name, string mediaType)
		{
			// The stream stays open until Close, since the attachment reads it when the message is
			// sent.
			var stream = new FileStream(path, FileMode.Open, FileAccess.Read);
			var attach = new System.Net.Mail.Attachment(stream, name, mediaType);
			this.message.Attachments.Add(attach);
			// Keeping the stream lets Close release the file after sending or on ClearMessage.
			this.streams.Add(stream);
		}

		/// <summary>
		/// Permet de redéfinir le smtp à utiliser pour un client mail.
		/// </summary>
		public virtual void DefineDefaultSmtpServer()
		{
		}

		/// <summary>
		/// Envoie un message HTML par mail.
		/// </summary>
		/// <param name="from">Expéditeur</param>
		/// <param name="to">Liste des destinataires</param>
		/// <param name="cc">Liste des copies</param>
		/// <param name="bcc">Liste des copies cachées</param>
		/// <param name="subject">Sujet du mail</param>
		/// <param name="rawText">Contenu du mail en texte brut</param>
		/// <param name="htmlText">Contenu du mail en HTML</param>
		/// <param name="images">Images optionnelle à ajouter au mail</param>
		/// <param name="attachments">Pièces-jointes à joindre au mail</param>
		public static void SendHtmlMessage(string from, string to, string cc, string bcc, string subject, string rawText, string htmlText, IEnumerable<HtmlMailImage> images, IEnumerable<FileAttachment> attachments)
		{
			// T is created through new(), so a subclass can set the server in its constructor or
			// in DefineDefaultSmtpServer.
			using (var client = new T())
			{
				client.DefineSubject(subject);

				// Removing every \r and then turning each \n into \r\n gives CRLF endings whatever
				// the input used, e.g. "a\r\nb\nc" becomes "a\r\nb\r\nc".
				client.DefineBody(rawText.Replace("\r", "").Replace("\n", "\r\n"));
				// The plain text view is added before the HTML view, so the order of the
				// alternative views is text, then HTML.
				client.DefineHtmlBody(htmlText, images);

				// Addresses are separated by ';'; blanks are trimmed and empty entries dropped, so
				// a null string or "a@x; ;" is accepted.
				foreach (string address in (to ?? "").Split(new[] { ';' }).Select(t => t.Trim()).Where(t => t.Length > 0))
				{
					client.AddTo(address);
				}

				foreach (string address in (cc ?? "").Split(new[] { ';' }).Select(t => t.Trim()).Where(t => t.Length > 0))
				{
					client.AddCC(address);
				}

				foreach (string address in (bcc ?? "").Split(new[] { ';' }).Select(t => t.Trim()).Where(t => t.Length > 0))
				{
					client.AddBcc(address);
				}

				if (attachments != null)
				{
					foreach (FileAttachment file in attachments)
					{
						client.AddFileAttachment(file.Path, file.Name, file.MimeType);
					}
				}

				// DefineFrom comes after the recipients and attachments, so a bad sender address
				// only throws once those have been added.
				client.DefineFrom(from);

				// DefineDefaultSmtpServer is called just before Send, so the server set by the
				// subclass applies on every send.
				client.DefineDefaultSmtpServer();

				client.Send();
			}
		}

		/// <summary>
		/// Envoie un message TEXTE par mail.
		/// </summary>
		/// <param name="from">Expéditeur</param>
		/// <param name="to">Liste des destinataires</param>
		/// <param name="cc">Liste des copies</param>
		/// <param name="bcc">Liste des copies cachées</param>
		/// <param name="subject">Sujet du mail</param>
		/// <param name="rawText">Contenu du mail en texte brut</param>
		/// <param name="attachments">Pièces-jointes à joindre au mail</param>
		public static void SendTextMessage(string from, string to, string cc, string bcc, string subject, string rawText, IEnumerable<FileAttachment> attachments)
		{
			using (var client = new T())
			{
				client.DefineSubject(subject);

				client.DefineBody(rawText.Replace("\r", "").Replace("\n", "\r\n"));

				foreach (string address in (to ?? "").Split(new[] { ';' }).Select(t => t.Trim()).Where(t => t.Length > 0))
				{
					client.AddTo(address);
				}

				foreach (string address in (cc ?? "").Split(new[] { ';' }).Select(t => t.Trim()).Where(t => t.Length > 0))
				{
					client.AddCC(address);
				}

				foreach (string address in (bcc ?? "").Split(new[] { ';' }).Select(t => t.Trim()).Where(t => t.Length > 0))
				{
					client.AddBcc(address);
				}

				if (attachments != null)
				{
					foreach (FileAttachment file in attachments)
					{
						client.AddFileAttachment(file.Path, file.Name, file.MimeType);
					}
				}

				client.DefineFrom(from);

				client.DefineDefaultSmtpServer();

				client.Send();
			}
		}
		
		/// <summary>
		/// Convertit un text en sa représentation HTML équivalente.
		/// </summary>
		/// <param name="sourceText">Le texte à convertir</param>
		/// <returns>Le texte converti</returns>
		public static string EncodeHtmlText(string sourceText)
		{
			//	Conversion d'un texte au format Texte en format Html.
			if (!string.IsNullOrEmpty (sourceText))
			{
				// 0xFEFF is a byte order mark; removing it keeps it out of the HTML view.
				if (sourceText[0] == 0xFEFF)
				{
					sourceText = sourceText.Substring(1);
				}

				// This runs before the rules so a "&nbsp;" already in the text becomes "&#160;".
				sourceText = sourceText.Replace("&nbsp;", "&#160;");  // replacing HTML space by something special
				
				// Each rule swaps a character for its named entity, e.g. "é" becomes "&eacute;".
				foreach (var rule in MailClient<T>.GetReplacementRules())
				{
					sourceText = sourceText.Replace(rule.Value, rule.Key);
				}

				// Only these exact lowercase tags without attributes are rewritten; "<B>" or "<b
				// class=x>" are kept as they are.
				sourceText = sourceText.Replace("<b>", "<strong>");
				sourceText = sourceText.Replace("</b>", "</strong>");
				sourceText = sourceText.Replace("<i>", "<em>");
				sourceText = sourceText.Replace("</i>", "</em>");
			}

			return sourceText;
		}

		/// <summary>
		/// Renvoie le MIME Type d'un fichier image à partir de son extension.
		/// </summary>
		/// <param name="ext">L'extension du fichier à analyser</param>
		/// <returns></returns>
		public static string GetImageMimeType(string ext)
		{
			// The comparison is case-sensitive, so callers pass a lowercase extension; ".jpeg" and
			// other types give null.
			switch (ext)
			{
				case ".png": return "image/png";
				case ".jpg": return "image/jpeg";
				case ".gif": return "image/gif";
			}

			return null;
		}

		/// <summary>
		/// Renvoie la liste des remplacements spéciaux.
		/// </summary>
		/// <returns></returns>
		private static IEnumerable<KeyValuePair<string, string>> GetReplacementRules()
		{
			var list = new[]
			{
				"Œ    Capital OE diphtong (ligature) ('&OElig;')",
				"œ    Small oe diphtong (ligature) ('&oelig;')",
				"À    Capital A, grave accent ('&Agrave;')",
				"Á    Capital A, acute accent ('&Aacute;')",
				"Â    Capital A, circumflex accent ('&Acirc;')",
				"Ã    Capital A, tilde ('&Atilde;')",
				"Ä    Capital A, dieresis or umlaut mark ('&Auml;')",
				"Å    Capital A, ring ('&Aring;')",
				"Æ    Capital AE dipthong (ligature) ('&AElig;')",
				"Ç    Capital C, cedilla ('&Ccedil;')",
				"È    Capital E, grave accent ('&Egrave;')",
				"É    Capital E, acute accent ('&Eacute;')",
				"Ê    Capital E, circumflex accent ('&Ecirc;')",
				"Ë    Capital E, dieresis or umlaut mark ('&Euml;')",
				"Ì    Capital I, grave accent ('&Igrave;')",
				"Í    Capital I, acute accent ('&Iacute;')",
				"Î    Capital I, circumflex accent ('&Icirc;')",
				"Ï    Capital I, dieresis or umlaut mark ('&Iuml;')",
				"Ð    Capital Eth, Icelandic ('&ETH;')",
				"Ñ    Capital N, tilde ('&Ntilde;')",
				"Ò    Capital O, grave accent ('&Ograve;')",
				"Ó    Capital O, acute accent ('&Oacute;')",
				"Ô    Capital O, circumflex accent ('&Ocirc;')",
				"Õ    Capital O, tilde ('&Otilde;')",
				"Ö    Capital O, dieresis or umlaut mark ('&Ouml;')",
				"Ø    Capital O, slash ('&Oslash;')",
				"Ù    Capital U, grave accent ('&Ugrave;')",
				"Ú    Capital U, acute accent ('&Uacute;')",
				"Û    Capital U, circumflex accent ('&Ucirc;')",
				"Ü    Capital U, dieresis or umlaut mark ('&Uuml;')",
				"Ý    Capital Y, acute accent ('&Yacute;')",
				"Þ    Capital THORN, Icelandic ('&THORN;')",
				"ß    Small sharp s, German (sz ligature) ('&szlig;')",
				"à    Small a, grave accent ('&agrave;')",
				"á    Small a, acute accent ('&aacute;')",
				"â    Small a, circumflex accent ('&acirc;')",
				"ã    Small a, tilde ('&atilde;')",
				"ä    Small a, dieresis or umlaut mark ('&auml;')",
				"å    Small a, ring ('&aring;')",
				"æ    Small ae dipthong (ligature) ('&aelig;')",
				"ç    Small c, cedilla ('&ccedil;')",
				"è    Small e, grave accent ('&egrave;')",
				"é    Small e, acute accent ('&eacute;')",
				"ê    Small e, circumflex accent ('&ecirc;')",
				"ë    Small e, dieresis or umlaut mark ('&euml;')",
				"ì    Small i, grave accent ('&igrave;')",
				"í    Small i, acute accent ('&iacute;')",
				"î    Small i, circumflex accent ('&icirc;')",
				"ï    Small i, dieresis or umlaut mark ('&iuml;')",
				"ð    Small eth, Icelandic ('&eth;')",
				"ñ    Small n, tilde ('&ntilde;')",
				"ò    Small o, grave accent ('&ograve;')",
				"ó    Small o, acute accent ('&oacute;')",
				"ô    Small o, circumflex accent ('&ocirc;')",
				"õ    Small o, tilde ('&otilde;')",
				"ö    Small o, dieresis or umlaut mark ('&ouml;')",
				"ø    Small o, slash ('&oslash;')",
				"ù    Small u, grave accent ('&ugrave;')",
				"ú    Small u, acute accent ('&uacute;')",
				"û    Small u, circumflex accent ('&ucirc;')",
				"ü    Small u, dieresis or umlaut mark ('&uuml;')",
				"ý    Small y, acute accent ('&yacute;')",
				"þ    Small thorn, Icelandic ('&thorn;')",
				"ÿ    Small y, dieresis or umlaut mark ('&yuml;')",
				"€    Euro currenty sign ('&euro;')",
				"«    Left angle quote ('&laquo;')",
				"»    Right angle quote ('&raquo;')",
				"–    En dash ('&ndash;')",
				"—    Em dash ('&mdash;')",
			};

			// Each entry holds the character first, then the entity between "('" and "')".
			foreach (string item in list)
			{
				//	'À    Capital A, grave accent ('&Agrave;')' doit donner 'À', '&Agrave;'
				int pos1 = item.IndexOf("('");
				int pos2 = item.IndexOf("')");
				// Entries without both markers in that order are skipped.
				if (pos1 > 0 && pos2 > pos1)
				{
					// The character is taken as one UTF-16 unit, so only characters in the basic
					// plane work here.
					string encodedChar = item.Substring(0, 1);									//	'À'
					string tileChar = item.Substring(pos1+2, pos2-pos1-2);						//	'&Agrave;'

					//	Permet à l'appelant de récupérer la règle de remplacement d'un caractère spécial.
					yield return new KeyValuePair<string, string>(tileChar, encodedChar);
				}
			}
		}


		public void Dispose()
		{
			this.Close();
		}

		private void Close()
		{
			//	Ferme tous les flux.
			this.streams.ForEach(stream => stream.Close());
			this.streams.Clear();

			//	Recrée le message.
			this.message.Dispose();
			// A new message lets the same client build and send another e-mail after ClearMessage.
			this.message = new MailMessage();
		}

		
		private readonly List<Stream> streams;
		private readonly Encoding encoding;
		private readonly SmtpClient client;
		private readonly CredentialCache credentials;

		private MailMessage message;
	}
}
