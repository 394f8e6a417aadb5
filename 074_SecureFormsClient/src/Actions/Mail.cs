/*
 * Configures a mail client from the static Server settings, which must be assigned before
 * DefineDefaultSmtpServer runs. Email holds one message's addresses, subject and body.
 */
using System;
using System.Linq;
using Quanotra.Net;

namespace SecureFormsClient.Actions
{
	public class Mail : MailClient<Mail>
	{
		public class MailServer
		{
			public string name { get; set; }
			public string port { get; set; }
			public string user { get; set; }
			public string password { get; set; }
		}
		public static MailServer Server { get; set; }
		public override void DefineDefaultSmtpServer()
		{
			DefineCredentials(Server.user, Server.password);
			// The port is stored as text, and Convert.ToInt32 throws on a non-numeric value.
			DefineSmtpServer(Server.name, Convert.ToInt32(Server.port));
		}


		public class Email
		{
			public string from { get; set; }
			public string to { get; set; }
			public string cc { get; set; }
			public string bcc { get; set; }
			public string subject { get; set; }
			public string content { get; set; }
		}
	}
}
