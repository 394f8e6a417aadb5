using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;

namespace Quanotra.Net.Utilities;

/// <summary>
/// Mail topic sender.
/// </summary>
public class MailTopicSender : IMailTopicSender
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MailTopicSender"/> class using the files found in the root path.
    /// </summary>
    /// <param name="rootPathProvider">The root path provider.</param>
    /// <exception cref="ArgumentNullException">rootPathProvider is null</exception>
    public MailTopicSender(IRootPathProvider? rootPathProvider)
    {
        // A provider that is null or that returns a null root path both throw the same
        // ArgumentNullException.
        var root = rootPathProvider?.RootPath;
        if (root is null)
        {
            throw new ArgumentNullException(nameof(rootPathProvider));
        }
        this.path = root;
    }

    /// <summary>
    /// Sends an e-mail. The destination addresses are read from special files named
    /// "gmail-to-SENDER.txt" where SENDER is the source. The "gmail-password.txt"
    /// contains the common password.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <param name="topic">The topic.</param>
    /// <param name="text">The text.</param>
    public void Send(string source, string topic, string text)
    {
        var userName = "notifications@mailer.example";
        // The files are read on every send, so changes to them take effect without restarting.
        var password = File.ReadAllText(Path.Combine(path, "gmail-password.txt")).Trim();

        // source goes straight into the file name; a missing file makes ReadAllLines throw. Blank
        // lines are skipped.
        var to = File.ReadAllLines(Path.Combine(path, "gmail-to-" + source + ".txt"))
            .Select(x => x.Trim())
            .Where(x => !string.IsNullOrEmpty(x));
            
        using MailMessage mail = new MailMessage();
        
        foreach (var address in to)
        {
            // MailAddress throws FormatException for a malformed line, and the mail is not sent.
            mail.To.Add(new MailAddress(address));
        }
            
        mail.From = new MailAddress(userName);

        mail.Subject = source + " " + topic;
        mail.Body = text;
        mail.IsBodyHtml = false;

        using SmtpClient smtp = SmtpServerSetting.CreateClient(path);
        smtp.Credentials = new NetworkCredential(userName, password);

        smtp.Send(mail);
    }

    private readonly string path;
}
