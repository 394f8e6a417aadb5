/*
 * Posts a request string as XML to one fixed URI and returns the response body, logging both.
 * Failures surface as WebServiceException carrying any body the server returned.
 */
using Quanotra;
using System;
using System.IO;
using System.Net;

namespace Quanotra.Brirelio.ToolBox
{
    public sealed class WebService
    {
        public WebService(Uri uri)
        {
            this.uri = uri;
        }

        public string Call(string requestData)
        {
            WebRequest request;
            WebResponse response;
            Log.Instance.Write(() => "Sending request to " + this.uri + ":\n" + requestData);
            // Starts null, so the finally log shows null when the call fails before any body is
            // read.
            string responseData = null;
            try
            {
                request = this.BuildWebRequest();
                WebExtensions.SetContent(request, requestData);
                response = request.GetResponse();
                // Assigning inside the return lets the finally block log the returned body.
                return responseData = WebExtensions.GetContent(response);
            }
            catch (WebException e)
            {
                // An HTTP error status still carries a response, whose body goes into the thrown
                // exception; failures without one leave it null.
                if (e.Response != null)
                {
                    responseData = WebExtensions.GetContent(e.Response);
                }
                Log.Instance.Write(() => "Error while calling webservice\nMessage: " + e.Message + "\nStatus: " + e.Status + "\nStackTrace: " + e.StackTrace + "\n");
                throw new WebServiceException(responseData, e);
            }
            finally
            {
                Log.Instance.Write(() => "Received response:\n" + responseData);
            }
        }

        private WebRequest BuildWebRequest()
        {
            HttpWebRequest req = WebRequest.Create(this.uri) as HttpWebRequest;
            req.ContentType = "text/xml;charset=\"utf-8\"";
            req.Accept = "text/xml";
            req.Method = "POST";
            return req;
        }

        /// <summary>
        /// Set once in the constructor; every call posts here.
        /// </summary>
        private readonly Uri uri;
    }
}
