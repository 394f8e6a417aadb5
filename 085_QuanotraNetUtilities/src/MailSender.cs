/*
 * Sends a plain-text mail by reading a password and a per-source recipient list from files in one
 * folder. It then hands the message to an SMTP client that is also built from that folder.
 */
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.IO;

namespace Quanotra.Net.Utilities
{
    public class MailSender : IMailSender
    {
        private readonly string path;

        public MailSender(string path = null)
        {
            // A null path means the current directory, resolved once here so that later file
            // lookups do not follow changes to the working directory.
            this.path = Path.GetFullPath (path ?? ".");
        }

        public void Send(string source, string topic, string text)
        {
            var pw = File.ReadAllText (Path.Combine (path, "gmail-password.txt")).Trim ();
            // Each line holds one recipient, and blank lines are skipped below. For example, the
            // source "build" reads gmail-to-build.txt.
            var to = File.ReadAllLines (Path.Combine (path, $"gmail-to-{source}.txt"));
            var from = "mailer@example.com";

            using (var message = new MailMessage ())
            {
                foreach (var t in to.Select (x => x.Trim()).Where (x => !string.IsNullOrEmpty (x)))
                {
                    message.To.Add (new MailAddress (t));
                }
                message.From = new MailAddress (from);
                message.Subject = $"{source} {topic}";
                message.Body = text;
                message.IsBodyHtml = false;

                using (var smtp = SmtpServerSetting.CreateClient (path))
                {
                    smtp.Credentials = new NetworkCredential (from, pw);
                    smtp.Send (message);
                }
            }
        }
    }
}
