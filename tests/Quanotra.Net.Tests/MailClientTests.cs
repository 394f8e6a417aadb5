/*
 * Sends an HTML mail through a MailClient subclass whose default SMTP server is a local sink, then
 * checks the raw message text. A second test checks that setting a body whose local image is
 * absent is refused.
 */
using Quanotra.Net;
using Stubs;
using Xunit;

namespace Quanotra.Net.Tests;

public class MailClientTests
{
	private sealed class LocalMail : MailClient<LocalMail>
	{
		/// <summary>
		/// Static because the mail is sent through the static SendHtmlMessage; it must hold the
		/// sink's port before sending.
		/// </summary>
		public static int Port;

		public override void DefineDefaultSmtpServer() => this.DefineSmtpServer("127.0.0.1", Port);
	}

	[Fact]
	public async Task SendHtmlMessage_DeliversBodyLocalImageAndAttachment()
	{
		var folder = Directory.CreateTempSubdirectory().FullName;
		var image = Path.Combine(folder, "logo.png");
		var attachment = Path.Combine(folder, "report.txt");
		File.WriteAllBytes(image, [0x89, 0x50, 0x4e, 0x47]);
		File.WriteAllText(attachment, "report");
		using var server = new SmtpSink(Path.Combine(folder, "mail"));
		LocalMail.Port = server.Port;

		// The recipient list uses semicolons, including a trailing one; the expected To line shows
		// the empty entry dropped.
		LocalMail.SendHtmlMessage("from@example.com", "a@example.com; b@example.com;", null, null, "Subject", "text",
			$"<p>Café</p><img src=\"{image}\">", null, [new FileAttachment(attachment, "report.txt", "text/plain")]);

		var message = await server.Messages.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(10));
		// Captures the base64 body after the text/html header up to the first '-', where the MIME
		// boundary starts; FromBase64String ignores the line breaks inside it.
		var html = System.Text.RegularExpressions.Regex.Match(message, @"text/html.*\n.*base64\s+([^-]+)").Groups[1].Value;
		Assert.Contains("To: a@example.com, b@example.com", message);
		// The body must come back with é as an HTML entity and the local image path replaced by a
		// cid: reference that matches the Content-ID checked below.
		Assert.Equal($"<p>Caf&eacute;</p><img src=\"cid:{image}\">", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(html)));
		Assert.Contains($"Content-ID: <{image}>", message);
		Assert.Contains("Content-Type: text/plain; name=report.txt", message);
	}

	[Fact]
	public void DefineHtmlBody_MissingLocalImageThrows()
	{
		using var mail = new LocalMail();
		Assert.Throws<ArgumentException>(() => mail.DefineHtmlBody("<img src=\"missing.png\">"));
	}
}
