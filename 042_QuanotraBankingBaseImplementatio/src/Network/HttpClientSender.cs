/*
 * Sends a NetworkRequest through a named HttpClient from a private IHttpClientFactory and returns
 * the status code with the body text. When the request carries security info, its JSON body is
 * encrypted through the base class's EncryptData and sent as raw bytes; otherwise the JSON goes
 * out as UTF-8 text. Timeouts and cancellations surface as TimeoutException. Non-success status
 * codes are returned, not thrown.
 */
using System;
using System.Net.Http;
using System.Net;
using System.Threading.Tasks;
using System.Text;
using Microsoft.Extensions.DependencyInjection;

namespace Quanotra.Banking.Base.Implementation.Network
{
    /// <summary>
    /// Implementation for network sender using the official
    /// Microsoft HttpClient class
    /// </summary>
    internal class HttpClientSender : NetworkSender
    {
        public HttpClientSender()
        {
            // Builds a standalone service container only to obtain an IHttpClientFactory whose
            // "Banking" client skips any proxy. That name must match the one used in
            // SendRequestAsync.
            var factory = new ServiceCollection()
                .AddHttpClient("Banking")
                .ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler() { UseProxy = false, Proxy = null })
                .Services
                .BuildServiceProvider()
                .GetService<IHttpClientFactory>();

            this.Factory = factory;
        }

        public override async Task<Tuple<HttpStatusCode, string>> SendRequestAsync(NetworkRequest request)
        {
            // Clients from the factory share pooled handlers, so disposing the client after each
            // request does not close the underlying connections.
            using (var client = this.Factory.CreateClient("Banking"))
            {
                Task<HttpResponseMessage> responseTask = null;
                HttpResponseMessage response = null;
                // A zero or negative timeout keeps the client's own default. A positive value is
                // read as milliseconds, so 5000 becomes a five-second TimeSpan.
                if (request.Timeout > 0)
                    client.Timeout = new TimeSpan(0, 0, 0, 0, request.Timeout);
                // An encrypted request is always labelled binary, whatever ContentType the request
                // states.
                var mediaType = ToHttpMediaType(request.SecurityInfo != null ? ContentType.Binary : request.ContentType);
                // Only JSON content is serialized; any other content type sends an empty string.
                var content = request.ContentType == ContentType.Json ? new HttpClientJsonSerializer().Serialize(request.Content) : "";
                // Only POST and PUT get a body. With security info the body is the encrypted
                // bytes, which get no Content-Type header here; otherwise it is UTF-8 text with
                // the media type above.
                var clientContent = request.Method == NetworkMethod.POST || request.Method == NetworkMethod.PUT ?
                    request.SecurityInfo != null ? new ByteArrayContent(EncryptData(request.SecurityInfo, content)) :
                    new StringContent(content, Encoding.UTF8, mediaType) : null;
                
                switch (request.Method)
                {
                    case NetworkMethod.GET:
                        responseTask = client.GetAsync(request.Url, request.Token);
                        break;
                    case NetworkMethod.POST:
                        responseTask = client.PostAsync(request.Url, clientContent, request.Token);
                        break;
                    case NetworkMethod.PUT:
                        responseTask = client.PutAsync(request.Url, clientContent, request.Token);
                        break;
                    case NetworkMethod.DELETE:
                        responseTask = client.DeleteAsync(request.Url, request.Token);
                        break;
                }

                try
                {
                    // Awaiting inside the try is what lets timeouts and cancellations raised by
                    // the send be caught and rewrapped below.
                    response = await responseTask;
                    var statusCode = response.StatusCode;
                    var responseContent = await response.Content.ReadAsStringAsync();

                    return new Tuple<HttpStatusCode, string>(statusCode, responseContent);
                }
                catch (TaskCanceledException ex)
                {
                    // Task is cancel if
                    //  - request timeout has expired (ex.InnerException is null & ex.CancellationToken.IsCancellationRequested == false)
                    //  - user has cancel the request (ex.InnerException is null & ex.CancellationToken.IsCancellationRequested == true)
                    throw new TimeoutException("HttpClient request has taken too long", ex);
                }
                catch (Exception )
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Maps the request content type to a MIME string: None gives an empty string, and Xml or
        /// any unknown value throws ArgumentException before anything is sent.
        /// </summary>
        private string ToHttpMediaType(ContentType contentType)
        {
            switch (contentType)
            {
                case ContentType.None:
                    return "";

                case ContentType.Binary:
                    return "application/octet-stream";

                case ContentType.Json:
                    return "application/json";

                case ContentType.Xml:
                default:
                    throw new ArgumentException($"Content type {contentType} is unsupported");
            }
        }

        //--- Properties ---
        private IHttpClientFactory Factory { get; }
    }
}
