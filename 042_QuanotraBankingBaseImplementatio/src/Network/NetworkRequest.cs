/*
 * Immutable description of one HTTP call: URL, method, body object, content type, optional
 * security info for encryption, timeout in milliseconds and cancellation token. Changes produce
 * copies, as WithTimeout does, so one request can be passed to both the HttpClient and RestSharp
 * senders unchanged.
 */
using Quanotra.Banking.Base.Crypto;
using System.Threading;

namespace Quanotra.Banking.Base.Implementation.Network
{
    /// <summary>
    /// Representation of an http request
    /// </summary>
    internal class NetworkRequest
    {
        public NetworkRequest(
            string url,
            NetworkMethod method,
            object content,
            ContentType contentType,
            ISecurityInfo securityInfo,
            int timeout,
            CancellationToken token)
        {
            this.Url = url;
            this.Method = method;
            this.Content = content;
            this.ContentType = contentType;
            this.SecurityInfo = securityInfo;
            // Zero or negative means no explicit timeout, and NetworkClient replaces it with its
            // default before sending.
            this.Timeout = timeout;
            this.Token = token;
        }

        /// <summary>
        /// Copies every field except the timeout. NetworkClient uses it to apply the default
        /// without altering the caller's request.
        /// </summary>
        public NetworkRequest WithTimeout(int timeout)
        {
            return new NetworkRequest(
                this.Url,
                this.Method,
                this.Content,
                this.ContentType,
                this.SecurityInfo,
                timeout,
                this.Token);
        }

        public string Url { get; }
        public NetworkMethod Method { get; }
        public object Content { get; }
        public ContentType ContentType { get; }
        public ISecurityInfo SecurityInfo { get; }
        public int Timeout { get; }
        public CancellationToken Token { get; }
    }
}
