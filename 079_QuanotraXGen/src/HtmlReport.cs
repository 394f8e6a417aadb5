/*
 * Accumulates an HTML status report: each BeginState opens a block with an encoded heading and
 * status, AddCompletionUrl adds links into the open block, and EndState closes it, so calls must
 * come in that order. GetHtml wraps the body in a page styled by the shared DefaultCss, and Save
 * writes that page as UTF-8.
 */
namespace Quanotra.XGen
{
	using System.IO;
	using System.Net;
	using System.Text;

	/// <summary>
	/// The HTML page that lists each addressee of an upload with its state and completion link.
	/// </summary>
	public class HtmlReport
	{
		public HtmlReport()
		{
			this.body = new StringBuilder ();
		}


		public static string DefaultCss
		{
			get;
			set;
		}

		public void BeginState(string partyName, string id, string status)
		{
			// The id and its surrounding parentheses are left out when the id is null or empty.
			this.body.AppendFormat ("<div class=\"state\"><h2>{0}{1}</h2><p class=\"status\">{2}</p>\n",
				WebUtility.HtmlEncode (partyName), string.IsNullOrEmpty (id) ? "" : " (" + WebUtility.HtmlEncode (id) + ")", WebUtility.HtmlEncode (status));
		}

		public void AddCompletionUrl(Quanotra.Brirelio.TransferEngine.Completion completion)
		{
			var url = WebUtility.HtmlEncode (completion.FullUrl);
			this.body.AppendFormat ("<p class=\"completion\"><a href=\"{0}\">{0}</a></p>\n", url);
		}

		public void EndState()
		{
			this.body.Append ("</div>\n");
		}

		public string GetHtml()
		{
			return "<html><head><meta charset=\"utf-8\"><title>brirelio</title><style>" + HtmlReport.DefaultCss + "</style></head><body>\n" + this.body + "</body></html>";
		}

		public void Save(string path)
		{
			File.WriteAllText (path, this.GetHtml (), Encoding.UTF8);
		}

		private readonly StringBuilder body;
	}
}
