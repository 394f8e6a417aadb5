/*
 * Posts a text body as XML over HTTP to one fixed URI and returns the reply body as a string. Call
 * builds the POST request, writes the body, then reads the reply, logging both. An HTTP failure
 * arrives as a WebException; any error body the server sent is read too, and everything is
 * rethrown as a WebServiceException carrying that body.
 */
using System;
using System.Net;

namespace Quanotra.Brirelio3.ToolBox
{
	public sealed class WebService
	{
		public WebService(Uri uri)
		{
			this.uri = uri;
		}

		public string Call(string requestData)
		{
			Log.Instance.Write(() => "Sending request to " + this.uri + ":\n" + requestData);

			try
			{
				var webRequest = this.BuildWebRequest();

				WriteRequest(webRequest, requestData);

				var webResponse = webRequest.GetResponse();

				var responseData = ReadResponse(webResponse);

				Log.Instance.Write(() => "Received response:\n" + responseData);

				return responseData;
			}
			catch (WebException e)
			{
				string responseData = null;

				// Transport failures such as timeouts carry no response, so the error body stays
				// null.
				if (e.Response != null)
				{
					var errorResponse = e.Response;

					responseData = ReadResponse(errorResponse);
				}

				Log.Instance.Write(() => "Error while calling webservice\nMessage: " + e.Message + "\nStatus: " + e.Status + "\nStackTrace: " + e.StackTrace + "\nResponse: " + responseData + "\n");

				throw new WebServiceException(e.Message, responseData, e);
			}
		}

		private WebRequest BuildWebRequest()
		{
			var webRequest = (HttpWebRequest) WebRequest.Create(this.uri);
			webRequest.ContentType = "text/xml;charset=\"utf-8\"";
			webRequest.Accept      = "text/xml";
			webRequest.Method      = "POST";
			return webRequest;
		}

		private static void WriteRequest(WebRequest webRequest, string data)
		{
			using (var requestStream = webRequest.GetRequestStream())
			{
				// Disposing the writer flushes the body and closes the request stream before
				// GetResponse runs.
				using (var writer = new System.IO.StreamWriter(requestStream))
				{
					writer.Write(data);
				}
			}
		}

		private static string ReadResponse(WebResponse webResponse)
		{
			using (var responseStream = webResponse.GetResponseStream())
			{
				using (var reader = new System.IO.StreamReader(responseStream))
				{
					return reader.ReadToEnd();
				}
			}
		}

		private readonly Uri uri;
	}
}
