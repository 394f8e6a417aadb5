/*
 * Sends JSON and GET requests to a url and returns the HTTP status code together with the response
 * body as text.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Quanotra.Banking.Base.Crypto;

namespace Quanotra.Banking.Base.Network
{
    public interface INetworkClient
    {
        /// <summary>
        /// A blocking send throws its errors; otherwise a failure comes back as ExpectationFailed.
        /// </summary>
        Task<Tuple<HttpStatusCode, string>> SendJsonAsync(string url, object content, CancellationToken token, int timeout = -1, bool blocking = false, ISecurityInfo securityInfo = null);

        /// <summary>
        /// Unlike SendJsonAsync, this takes no security info and has a throwErrors flag instead of
        /// blocking.
        /// </summary>
        Task<Tuple<HttpStatusCode, string>> SendGetRequestAsync(string url, CancellationToken token, int timeout = -1, bool throwErrors = false);

        /// <summary>
        /// Hands the client three lookups by key: a nullable bool, a string and any object.
        /// </summary>
        void Configure(
            Func<string, bool?> configurationGetBoolFunc,
            Func<string, string> configurationGetStringFunc,
            Func<string, object> configurationGetFunc);
    }
}
