/*
 * Posts a text payload to a fixed URI over HTTP and returns the response body. On a WebException
 * it reads any error body the server sent and throws a WebServiceException carrying that body, so
 * callers can look for a SOAP fault in it.
 */
using System;
using System.IO;
using System.Net;
using Quanotra;
using Quanotra.Diagnostics;

namespace Quanotra.Net
{
	public sealed class WebService
	{
		public WebService(Uri uri)
		{
			this.uri = uri;
		}

		public string Call(string requestData)
		{
			Log.Instance.Write (() => "Sending request to " + this.uri + ":\n" + requestData);
			
			string responseData = null;
			
			try
			{
				var request = this.BuildWebRequest ();
				request.SetContent (requestData);
				
				var response = request.GetResponse ();
				
				// Assigning before returning lets the finally block log the body.
				return responseData = response.GetContent ();
			}
			catch (WebException exception)
			{
				if (exception.Response != null)
				{
					// Stays null when no HTTP response exists, such as on a timeout or a refused
					// connection.
					responseData = exception.Response.GetContent ();
				}

				Log.Instance.Write (() => "Error while calling webservice\nMessage: " + exception.Message + "\nStatus: " + exception.Status + "\nStackTrace: " + exception.StackTrace + "\n");
				throw new WebServiceException (responseData, exception);
			}
			finally
			{
				Log.Instance.Write (() => "Received response:\n" + responseData);
			}
		}

		private WebRequest BuildWebRequest()
		{
			// The request declares UTF-8 XML and asks for XML back.
			var request = WebRequest.Create (this.uri) as HttpWebRequest;
			request.ContentType = "text/xml;charset=\"utf-8\"";
			request.Accept = "text/xml";
			request.Method = "POST";
			return request;
		}

		private readonly Uri uri;
	}
}
