// Stand-in for the distributor's SOAP SalaryDeclarationService: transport and message security.
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Quanotra.Xml.Soap;
using Stubs;

namespace SalaryDistributor
{
	/// <summary>
	/// Receives signed and encrypted SOAP requests, decrypts them with the server key, checks the
	/// client's signature, lets <see cref="Operations"/> answer, and signs and encrypts the reply.
	/// A request that fails these checks gets an unsigned SOAP fault with HTTP status 500.
	/// </summary>
	public sealed class Distributor : IDisposable
	{
		public const int DefaultPort = 8455;

		public Distributor(int port)
		{
			this.http = new LoopbackHttpServer (port, this.Answer).Start ();
			this.BaseUri = new Uri (this.http.Url + "/");
		}

		public Uri BaseUri
		{
			get;
		}

		public Operations Operations
		{
			get;
		} = new Operations ();

		public void Dispose()
		{
			this.http.Dispose ();
		}

		private void Answer(HttpListenerContext context)
		{
			string reply;
			try
			{
				string text;
				using (var reader = new StreamReader (context.Request.InputStream, Encoding.UTF8))
				{
					text = reader.ReadToEnd ();
				}
				reply = this.Handle (text);
				context.Response.StatusCode = 200;
			}
			catch (Exception exception)
			{
				reply = Distributor.Fault (exception);
				context.Response.StatusCode = 500;
			}
			var bytes = Encoding.UTF8.GetBytes (reply);
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.OutputStream.Write (bytes, 0, bytes.Length);
			context.Response.Close ();
		}

		/// <summary>
		/// Turns one request message into the reply message (both as SOAP text).
		/// </summary>
		public string Handle(string requestMessage)
		{
			var message = new XmlDocument { PreserveWhitespace = true };
			message.LoadXml (requestMessage);

			// Only Ping travels in clear, and is answered in clear.
			var secured = message.GetElementsByTagName ("EncryptedData", "http://www.w3.org/2001/04/xmlenc#").Count > 0;
			if (secured)
			{
				message.Decrypt (Distributor.ServerCertificate).CheckSignature (Distributor.ClientCertificate);
			}
			message.RemoveSoapHeaderAndBody ();

			var request = XDocument.Parse (message.OuterXml);
			if (!secured && request.Root.Name.LocalName != "Ping")
			{
				throw new InvalidOperationException ("Message should be encrypted");
			}
			var response = this.Operations.Answer (request.Root);

			var reply = new XmlDocument ();
			reply.LoadXml (response.ToString (SaveOptions.DisableFormatting));
			reply.AddSoapHeaderAndBody ();
			return secured ? reply.Sign (Distributor.ServerCertificate).Encrypt (Distributor.ClientCertificate).OuterXml : reply.OuterXml;
		}

		private static string Fault(Exception exception)
		{
			XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
			return new XElement (soap + "Envelope",
				new XElement (soap + "Header"),
				new XElement (soap + "Body",
					new XElement (soap + "Fault",
						new XElement ("faultcode", "soapenv:Client"),
						new XElement ("faultstring", exception.Message)))).ToString (SaveOptions.DisableFormatting);
		}

		private static byte[] Resource(string name)
		{
			using (var stream = Assembly.GetExecutingAssembly ().GetManifestResourceStream ("SalaryDistributor." + name))
			using (var memory = new MemoryStream ())
			{
				stream.CopyTo (memory);
				return memory.ToArray ();
			}
		}

		private static readonly X509Certificate2 ServerCertificate = new X509Certificate2 (Distributor.Resource ("server.p12"), string.Empty, X509KeyStorageFlags.Exportable);
		private static readonly X509Certificate2 ClientCertificate = new X509Certificate2 (Distributor.Resource ("client.cer"));

		private readonly LoopbackHttpServer http;
	}
}
