/*
 * Sends a NetworkRequest through RestSharp's callback-based ExecuteAsync and turns the callback
 * into an awaitable result. A JSON body is added as JSON, or, when security info is present,
 * serialized, encrypted with EncryptData and sent as an octet-stream body. Both a timeout source
 * and the caller's token abort the pending request. Aborts come back as TimeoutException, the
 * Windows IO error code checked below yields PortInsuffisanceException, and HTTP error statuses
 * are returned, not thrown.
 */
using RestSharp;
using RestSharp.Serializers;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Banking.Base.Exceptions;
using Quanotra.Banking.Base.Extensions;

namespace Quanotra.Banking.Base.Implementation.Network
{
    /// <summary>
    /// Implementation for network sender using the free open-source
    /// RestSharp netwok library
    /// </summary>
    internal class RestSharpSender : NetworkSender
    {
        public RestSharpSender()
        {
            // Clears the process-wide default proxy for WebRequest, which affects every later
            // WebRequest in the process, not only this sender's.
            WebRequest.DefaultWebProxy = null;
        }

        public override async Task<Tuple<HttpStatusCode, string>> SendRequestAsync(NetworkRequest request)
        {
            var restSharpRequest = new RestRequest(ToRestSharpMethod(request.Method));
            restSharpRequest.JsonSerializer = new RestSharpJsonSerializer();
            // Only None and Json are accepted; any other content type throws ArgumentException
            // before the request is sent.
            restSharpRequest.RequestFormat = ToRestSharpDataFormat(request.ContentType);

            if (request.SecurityInfo == null)
            {
                // Without security info, non-JSON requests such as GET carry no body.
                if (request.ContentType == ContentType.Json)
                    restSharpRequest.AddJsonBody(request.Content);
            }
            else
            {
                if (request.ContentType == ContentType.Json)
                {
                    var content = restSharpRequest.JsonSerializer.Serialize(request.Content);
                    var encryptedMsg = this.EncryptData(request.SecurityInfo, content);
                    // RequestFormat is reset so RestSharp does not treat the body as JSON. The
                    // encrypted bytes go in as the raw request body, labelled
                    // application/octet-stream.
                    restSharpRequest.RequestFormat = DataFormat.None;
                    restSharpRequest.AddHeader("Content-Type", "application/octet-stream"); // Specify that it's some binary data
                    restSharpRequest.AddParameter("application/octet-stream", encryptedMsg, ParameterType.RequestBody);
                }
            }

            var client = new RestClient(request.Url);

            // A positive timeout creates a source that cancels itself after that many
            // milliseconds. Otherwise the source never fires, and only the caller's token can
            // abort.
            var timeoutSource = request.Timeout > 0 ? new CancellationTokenSource(request.Timeout) : new CancellationTokenSource();
            // RunContinuationsAsynchronously keeps the code after the await from running inline on
            // RestSharp's callback thread.
            var completionSource = new TaskCompletionSource<IRestResponse>(TaskCreationOptions.RunContinuationsAsynchronously);

            var handle = client.ExecuteAsync(restSharpRequest, response => completionSource.TrySetResult(response));

            IRestResponse restSharpResponse = null;
            // On timeout, or when the caller cancels the request's token, the handle is aborted,
            // which completes the callback with an abort error.
            using (var registration = timeoutSource.Token.Register(() => handle.Abort()))
            using (var cancellation = request.Token.Register(() => handle.Abort()))
            {
                restSharpResponse = await completionSource.Task;
            }
            timeoutSource.Dispose();

            // Errors are inspected in order. An abort message becomes TimeoutException, whether
            // the timeout or the caller's token caused it; the Windows IO error code below becomes
            // PortInsuffisanceException; anything else is rethrown.
            if (restSharpResponse.ErrorException != null)
            {
                if ((restSharpResponse.ErrorMessage?.Contains("The request was aborted: The request was canceled.")).ToValue())
                {
                    throw new TimeoutException("RestSharp request has taken too long", restSharpResponse.ErrorException);
                }
                else if (restSharpResponse.ErrorException.IsExceptionWithCondition(_ex => _ex.IsWindowsIOErrorCode(0x80072740)))
                {
                    throw new PortInsuffisanceException($"Maximum number of available http ports has been exceeded", restSharpResponse.ErrorException);
                }
                else
                {
                    throw restSharpResponse.ErrorException;
                }
            }

            // The transport succeeded, so the status code is returned even when it is not a
            // success code, leaving its meaning to NetworkClient.
            return new Tuple<HttpStatusCode, string>(restSharpResponse.StatusCode, restSharpResponse.Content);
        }

        /// <summary>
        /// Maps the four supported methods; any other value throws ArgumentException.
        /// </summary>
        private Method ToRestSharpMethod(NetworkMethod method)
        {
            switch (method)
            {
                case NetworkMethod.GET:
                    return Method.GET;
                case NetworkMethod.POST:
                    return Method.POST;
                case NetworkMethod.PUT:
                    return Method.PUT;
                case NetworkMethod.DELETE:
                    return Method.DELETE;
                default:
                    throw new ArgumentException($"Network method {method} is unsupported");
            }
        }

        private DataFormat ToRestSharpDataFormat(ContentType contentType)
        {
            switch (contentType)
            {
                case ContentType.None:
                    return DataFormat.None;

                case ContentType.Json:
                    return DataFormat.Json;

                case ContentType.Xml:
                default:
                    throw new ArgumentException($"Content type {contentType} is unsupported");
            }
        }
    }
}
