// Stand-in for the distributor's ELM 2.2 SalaryDeclarationService (20051002): Ping, CheckInteroperability and
// DeclareSalary over WS-Security, on 127.0.0.1 (-port=N, default 8722), with the test-made receiver certificate.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Web.Services3.Security;

namespace SalaryDeclarationServer22
{
	public static class Program
	{
		private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		private static readonly XNamespace St = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes";
		private static readonly XNamespace Ct = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer";
		private static readonly string[] MultiParties = { "AHV-AVS", "UVG-LAA", "UVGZ-LAAC", "KTG-AMC", "BVG-LPP", "FAK-CAF" };
		private static readonly string[] SingleParties = { "CantonalTaxAdministration", "SwissFederalStatisticalOffice" };

		/// <summary>
		/// The first operand the interoperability check (055 TransferEngine) sends.
		/// </summary>
		private const decimal FirstOperand = 1234.56m;

		public static void Main(string[] args)
		{
			var port = args.Where (a => a.StartsWith ("-port=")).Select (a => int.Parse (a.Substring (6))).DefaultIfEmpty (8722).First ();
			var directory = Path.GetDirectoryName (typeof (Program).Assembly.Location);
			var certificate = new X509Certificate2 (Path.Combine (directory, "receiver.p12"), "<test-certificate-password>", X509KeyStorageFlags.Exportable);
			var listener = new HttpListener ();

			listener.Prefixes.Add (string.Format ("http://127.0.0.1:{0}/", port));
			listener.Start ();
			Console.WriteLine ("ELM 2.2 service stand-in listening on http://127.0.0.1:{0}/SalaryDeclarationService", port);

			while (true)
			{
				var context = listener.GetContext ();
				try
				{
					Program.Handle (context, certificate);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine (e);
					context.Response.StatusCode = 500;
					context.Response.Close ();
				}
			}
		}

		private static void Handle(HttpListenerContext context, X509Certificate2 certificate)
		{
			var request = new XmlDocument { PreserveWhitespace = true };
			request.Load (context.Request.InputStream);

			byte[] reply;
			int status = 200;

			try
			{
				var security = WsSecurity.Unsecure (request, id => WsSecurity.ToThumbprint (id) == certificate.Thumbprint ? certificate : null);
				var signature = security?.Elements.OfType<MessageSignature> ().FirstOrDefault ();

				if (signature == null)
				{
					throw new FaultException ("Client", "The request is not signed.");
				}

				var body = XElement.Parse (request.DocumentElement.SelectSingleNode ("*[local-name()='Body']").InnerXml.Trim ());
				var response = new XmlDocument { PreserveWhitespace = true };
				response.LoadXml (new XElement (Soap + "Envelope", new XAttribute (XNamespace.Xmlns + "soap", Soap), new XElement (Soap + "Body", Program.Dispatch (body))).ToString (SaveOptions.DisableFormatting));
				WsSecurity.Secure (response, certificate, signature.SigningToken.Certificate);
				reply = Encoding.UTF8.GetBytes (response.OuterXml);
			}
			catch (Exception e)
			{
				var fault = e as FaultException ?? new FaultException ("Client", e.Message);
				status = 500;
				reply = Encoding.UTF8.GetBytes (new XElement (Soap + "Envelope", new XAttribute (XNamespace.Xmlns + "soap", Soap),
					new XElement (Soap + "Body", new XElement (Soap + "Fault",
						new XElement ("faultcode", "soap:" + fault.Code),
						new XElement ("faultstring", fault.Message),
						new XElement ("detail", new XElement (Ct + "FaultState", new XElement (Ct + "Code", fault.Code), new XElement (Ct + "Error", new XElement (Ct + "Notification", new XElement (Ct + "Description", fault.Message)))))))).ToString (SaveOptions.DisableFormatting));
			}

			Console.WriteLine ("{0} {1}", status, context.Request.Url);
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.OutputStream.Write (reply, 0, reply.Length);
			context.Response.Close ();
		}

		private static XElement Dispatch(XElement body)
		{
			switch (body.Name.LocalName)
			{
				case "Ping":
					return new XElement (St + "PingResponse", new XElement (St + "Echo", (string) body.Element (St + "Echo")));

				case "CheckInteroperability":
					var text = (string) body.Element (St + "UmlautString");
					var first = decimal.Parse ((string) body.Element (St + "FirstOperand"), System.Globalization.CultureInfo.InvariantCulture);
					var second = decimal.Parse ((string) body.Element (St + "SecondOperand"), System.Globalization.CultureInfo.InvariantCulture);
					return new XElement (St + "CheckInteroperabilityResponse",
						new XElement (St + "UmlautStringIsCorrect", text.Any (c => c > 127) && !text.Contains ('\uFFFD') ? "true" : "false"),
						new XElement (St + "UmlautString", text),
						new XElement (St + "SystemDateTime", (string) body.Element (St + "SystemDateTime")),
						new XElement (St + "FirstOperandIsCorrect", first == Program.FirstOperand ? "true" : "false"),
						new XElement (St + "AdditionResult", first + second),
						new XElement (St + "SubtractionResult", first - second));

				case "DeclareSalary":
					return Program.DeclareSalary (body);

				default:
					throw new FaultException ("Client", "Unknown operation " + body.Name.LocalName);
			}
		}

		/// <summary>
		/// Every addressee of the job gets a finished state; the tax administration also gets a
		/// completion link with the job's own login. A declaration without staff gets a warning.
		/// </summary>
		private static XElement DeclareSalary(XElement body)
		{
			var context = body.Element (Ct + "RequestContext");
			var job = body.Element (Ct + "Job");
			var declaration = body.Element (Ct + "SalaryDeclaration");

			if (context == null || job == null || declaration == null)
			{
				throw new FaultException ("Client", "RequestContext, Job and SalaryDeclaration are required.");
			}

			var responseId = "urn:uuid:" + Guid.NewGuid ();
			var password = Guid.NewGuid ().ToString ("N").Substring (0, 10);
			var addressees = job.Descendants ().Where (x => MultiParties.Contains (x.Name.LocalName) || SingleParties.Contains (x.Name.LocalName)).ToList ();
			var hasStaff = declaration.Descendants ().Any (x => x.Name.LocalName == "Person");
			var jobState = new XElement (Ct + "JobState");

			foreach (var name in MultiParties.Concat (SingleParties))
			{
				foreach (var addressee in addressees.Where (x => x.Name.LocalName == name))
				{
					var id = addressee.Attribute ("institutionIDRef");
					jobState.Add (new XElement (Ct + name,
						id == null ? null : new XAttribute ("institutionIDRef", id.Value),
						new XElement (Ct + "State", "finished"),
						name == "CantonalTaxAdministration" ? new XElement (Ct + "Completion",
							new XElement (Ct + "URL", "http://127.0.0.1/completion/" + responseId.Substring (9)),
							new XElement (Ct + "UserName", responseId.Substring (9)),
							new XElement (Ct + "Password", password)) : null));
				}
			}

			return new XElement (St + "DeclareSalaryResponse",
				new XElement (Ct + "ResponseContext",
					context.Element (Ct + "UserAgent"),
					new XElement (Ct + "InstitutionName", "Distributor (stand-in)"),
					new XElement (Ct + "TransmissionDate", XmlConvert.ToString (DateTime.Now, XmlDateTimeSerializationMode.Local)),
					new XElement (Ct + "ResponseID", responseId),
					new XElement (Ct + "RequestID", (string) context.Element (Ct + "RequestID")),
					context.Element (Ct + "TestCase")),
				new XElement (Ct + "PlausibilityState",
					new XElement (Ct + "Plausible",
						hasStaff ? null : new XElement (Ct + "Warning", new XElement (Ct + "Notification", new XElement (Ct + "Description", "The declaration lists no person."))),
						new XElement (Ct + "Info", new XElement (Ct + "Notification", new XElement (Ct + "Description", "Declaration received."))),
						jobState)),
				new XElement (Ct + "JobFinished", "true"));
		}

		private sealed class FaultException : Exception
		{
			public FaultException(string code, string message)
				: base (message)
			{
				this.Code = code;
			}

			public string Code { get; }
		}
	}
}
