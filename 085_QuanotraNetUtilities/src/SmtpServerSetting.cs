using System.IO;
using System.Net.Mail;

namespace Quanotra.Net.Utilities;

/// <summary>
/// The SMTP server of MailSender and MailTopicSender: "smtp-server.txt" beside their password file
/// holds "host:port"; without it, smtp.gmail.com:587. STARTTLS is used on port 587 only.
/// </summary>
internal static class SmtpServerSetting
{
    public static SmtpClient CreateClient(string folder)
    {
        var file = Path.Combine(folder, "smtp-server.txt");
        var server = File.Exists(file) ? File.ReadAllText(file).Trim() : "smtp.gmail.com:587";
        var colon = server.LastIndexOf(':');
        var port = colon > 0 ? int.Parse(server[(colon + 1)..]) : 587;
        return new SmtpClient(colon > 0 ? server[..colon] : server) { Port = port, EnableSsl = port == 587 };
    }
}
