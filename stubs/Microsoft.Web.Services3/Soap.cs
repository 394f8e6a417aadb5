// Stand-in for Microsoft.Web.Services3 (WSE 3.0): SOAP envelope and filter pipeline, only the members the project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web.Services.Protocols;
using Microsoft.Web.Services3.Design;

namespace Microsoft.Web.Services3
{
	public class SoapEnvelope : System.Xml.XmlDocument
	{
		public SoapEnvelope()
		{
			this.PreserveWhitespace = true;
		}
	}

	public enum SoapFilterResult
	{
		Continue,
		Terminate,
	}

	public abstract class SoapFilter
	{
		public abstract SoapFilterResult ProcessMessage(SoapEnvelope envelope);
	}

	public class ResponseProcessingException : Exception
	{
		public ResponseProcessingException(string message, Exception innerException, SoapEnvelope envelope)
			: base (message, innerException)
		{
			this.Envelope = envelope;
		}

		public SoapEnvelope Envelope { get; }
	}

	/// <summary>
	/// A SOAP client whose outgoing and incoming envelopes run through the filters of its policy.
	/// An output filter that returns Terminate stops the call before anything is sent.
	/// </summary>
	public class WebServicesClientProtocol : SoapHttpClientProtocol
	{
		public void SetPolicy(Policy policy)
		{
			this.policy = policy;
		}

		protected override WebRequest GetWebRequest(Uri uri)
		{
			return new FilteredWebRequest (this, (HttpWebRequest) base.GetWebRequest (uri));
		}

		private IEnumerable<SoapFilter> GetFilters(bool output)
		{
			var context = new FilterCreationContext ();
			foreach (var assertion in this.policy == null ? new List<PolicyAssertion> () : this.policy.Assertions)
			{
				var filter = output ? assertion.CreateClientOutputFilter (context) : assertion.CreateClientInputFilter (context);
				if (filter != null)
				{
					yield return filter;
				}
			}
		}

		private static SoapEnvelope Load(byte[] data)
		{
			var envelope = new SoapEnvelope ();
			envelope.Load (new MemoryStream (data));
			return envelope;
		}

		private static byte[] GetBytes(SoapEnvelope envelope)
		{
			var stream = new MemoryStream ();
			envelope.Save (stream);
			return stream.ToArray ();
		}

		private Policy policy;

		/// <summary>
		/// Buffers the request, runs the output filters, sends it, and runs the input filters on
		/// the reply before the proxy reads it.
		/// </summary>
		private sealed class FilteredWebRequest : WebRequest
		{
			public FilteredWebRequest(WebServicesClientProtocol owner, HttpWebRequest request)
			{
				this.owner = owner;
				this.request = request;
			}

			public override string Method { get { return this.request.Method; } set { this.request.Method = value; } }
			public override Uri RequestUri { get { return this.request.RequestUri; } }
			public override WebHeaderCollection Headers { get { return this.request.Headers; } set { this.request.Headers = value; } }
			public override string ContentType { get { return this.request.ContentType; } set { this.request.ContentType = value; } }
			public override long ContentLength { get; set; }
			public override int Timeout { get { return this.request.Timeout; } set { this.request.Timeout = value; } }
			public override ICredentials Credentials { get { return this.request.Credentials; } set { this.request.Credentials = value; } }
			public override bool PreAuthenticate { get { return this.request.PreAuthenticate; } set { this.request.PreAuthenticate = value; } }
			public override IWebProxy Proxy { get { return this.request.Proxy; } set { this.request.Proxy = value; } }

			public override Stream GetRequestStream()
			{
				return this.body;
			}

			public override WebResponse GetResponse()
			{
				var envelope = WebServicesClientProtocol.Load (this.body.ToArray ());

				foreach (var filter in this.owner.GetFilters (true))
				{
					if (filter.ProcessMessage (envelope) == SoapFilterResult.Terminate)
					{
						throw new WebException ("The message was not sent: an output filter terminated it.", WebExceptionStatus.RequestCanceled);
					}
				}

				var data = WebServicesClientProtocol.GetBytes (envelope);
				this.request.ContentLength = data.Length;
				using (var stream = this.request.GetRequestStream ())
				{
					stream.Write (data, 0, data.Length);
				}

				HttpWebResponse response;
				try
				{
					response = (HttpWebResponse) this.request.GetResponse ();
				}
				catch (WebException e) when (e.Response is HttpWebResponse)
				{
					response = (HttpWebResponse) e.Response;
				}

				using (response)
				{
					var reply = new MemoryStream ();
					response.GetResponseStream ().CopyTo (reply);
					var replyEnvelope = WebServicesClientProtocol.Load (reply.ToArray ());

					foreach (var filter in this.owner.GetFilters (false))
					{
						filter.ProcessMessage (replyEnvelope);
					}

					return new FilteredWebResponse (WebServicesClientProtocol.GetBytes (replyEnvelope), response.ContentType, response.Headers);
				}
			}

			private readonly WebServicesClientProtocol owner;
			private readonly HttpWebRequest request;
			private readonly MemoryStream body = new MemoryStream ();
		}

		private sealed class FilteredWebResponse : WebResponse
		{
			public FilteredWebResponse(byte[] data, string contentType, WebHeaderCollection headers)
			{
				this.data = data;
				this.contentType = contentType;
				this.headers = headers;
			}

			public override Stream GetResponseStream() { return new MemoryStream (this.data); }
			public override string ContentType { get { return this.contentType; } set { } }
			public override long ContentLength { get { return this.data.Length; } set { } }
			public override WebHeaderCollection Headers { get { return this.headers; } }

			private readonly byte[] data;
			private readonly string contentType;
			private readonly WebHeaderCollection headers;
		}
	}
}

namespace Microsoft.Web.Services3.Design
{
	public class FilterCreationContext
	{
	}

	public class Policy
	{
		public List<PolicyAssertion> Assertions { get; } = new List<PolicyAssertion> ();
	}

	public abstract class PolicyAssertion
	{
		public abstract SoapFilter CreateClientInputFilter(FilterCreationContext context);
		public abstract SoapFilter CreateClientOutputFilter(FilterCreationContext context);
		public abstract SoapFilter CreateServiceInputFilter(FilterCreationContext context);
		public abstract SoapFilter CreateServiceOutputFilter(FilterCreationContext context);
	}

	public abstract class SecurityPolicyAssertion : PolicyAssertion
	{
	}
}
