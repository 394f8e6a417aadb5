/*
 * Sends authorized JSON posts and GETs to the clx communication address. PostJson and GetBytes
 * only supply a request factory to Send. Send adds the bearer token, API version, software version
 * and optional contract-number headers, and sends through the HttpClient shared with ClxSigner.
 * Every outcome comes back as a pair: the session to use from then on, and the response body.
 * Callers should keep the returned session, because it may hold refreshed tokens.
 */
using Quanotra.Banking.Base.Config;
using Quanotra.Banking.Model.Account;
using Quanotra.Banking.Transmission.Exceptions;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Quanotra.Banking.Transmission.Implementation.Clx
{
    /// <summary>
    /// Authorized requests to the clx communication address. An expired access token is renewed
    /// once with the refresh token, and the session to use next comes back with the body.
    /// </summary>
    internal static class ClxSessionExtensions
    {
        public static Task<Tuple<ClxLoginSession, byte[]>> PostJson(this ClxLoginSession session, IUserConfig config, string contractNumber, string apiVersion,
                                                                    string relativeRoute, string json, string clientId, string clientSecret, string softwareVersion)
        {
            return session.Send(() => new HttpRequestMessage(HttpMethod.Post, session.Urls.CommunicationUrl + relativeRoute)
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json")
            }, contractNumber, apiVersion, clientId, clientSecret, softwareVersion);
        }

        public static Task<Tuple<ClxLoginSession, byte[]>> GetBytes(this ClxLoginSession session, IUserConfig config, string contractNumber, string apiVersion,
                                                                    string relativeRoute, string clientId, string clientSecret, string softwareVersion)
        {
            return session.Send(() => new HttpRequestMessage(HttpMethod.Get, session.Urls.CommunicationUrl + relativeRoute),
                                contractNumber, apiVersion, clientId, clientSecret, softwareVersion);
        }

        /// <summary>
        /// The configured client secret is held in plain (see the model's ClxServer), so its
        /// private form is the same string.
        /// </summary>
        public static string ToPrivate(this string publicClientSecret) => publicClientSecret;

        /// <summary>
        /// Maps statements to "CAMT053" and notifications to "CAMT054". Any other service type
        /// throws an ArgumentException.
        /// </summary>
        public static string GetIsoType(this ServiceType serviceType)
        {
            switch (serviceType)
            {
                case ServiceType.DownloadStatements: return "CAMT053";
                case ServiceType.DownloadNotifications: return "CAMT054";
                default: throw new ArgumentException($"Service type {serviceType} has no camt type", nameof(serviceType));
            }
        }

        public static string GetFileExtension(this ServiceType serviceType) => "xml";

        private static async Task<Tuple<ClxLoginSession, byte[]>> Send(this ClxLoginSession session, Func<HttpRequestMessage> createRequest, string contractNumber,
                                                                      string apiVersion, string clientId, string clientSecret, string softwareVersion)
        {
            var current = session;
            // The loop has no bound of its own. It runs at most twice, because only attempt 0 may
            // refresh on 401, and every later path returns or throws.
            for (var attempt = 0; ; attempt++)
            {
                // The factory makes a new request on each attempt, since an HttpRequestMessage
                // that was already sent cannot be sent again.
                var request = createRequest();
                request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + current.AccessToken);
                request.Headers.TryAddWithoutValidation("Api-Version", apiVersion);
                request.Headers.TryAddWithoutValidation("Software-Version", softwareVersion);
                // The contract-number header is left out when the number is null. Its header name
                // comes from the server's URL set.
                if (contractNumber != null)
                {
                    request.Headers.TryAddWithoutValidation(current.Urls.ContractNumberParam, contractNumber);
                }

                HttpResponseMessage response;
                try
                {
                    response = await ClxSigner.Client.SendAsync(request);
                }
                catch (HttpRequestException ex)
                {
                    // A network failure becomes a TransmissionException of kind MissingConnection,
                    // and no retry is tried.
                    throw new TransmissionException("No internet connection", TransmissionException.Errors.MissingConnection, ex);
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized && attempt == 0)
                {
                    // The refresh uses the current session's refresh token. A refused grant makes
                    // RequestTokens return null, which turns into SessionExpiredException. The new
                    // session's tokens are then used on attempt 1.
                    current = await ClxSigner.RequestTokens(current.Urls, current.ApiVersions, current.TenantId, clientId, clientSecret, new Dictionary<string, string>
                    {
                        { current.Urls.GrantTypeParam, "refresh_token" },
                        { current.Urls.RefreshTokenParam, current.RefreshToken },
                    }) ?? throw new SessionExpiredException("The session has expired");
                    continue;
                }
                // A 401 on the retry, after a successful refresh, ends the call with
                // SessionExpiredException.
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new SessionExpiredException("The session has expired");
                }
                // Both 204 and 404 are treated as "no data": the body is null and the current
                // session is returned unchanged.
                if (response.StatusCode == HttpStatusCode.NoContent || response.StatusCode == HttpStatusCode.NotFound)
                {
                    return new Tuple<ClxLoginSession, byte[]>(current, null);
                }
                var body = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode)
                {
                    // Other failure statuses hand their body to HandleBusinessError, which builds
                    // the result.
                    return current.HandleBusinessError(body);
                }
                return new Tuple<ClxLoginSession, byte[]>(current, body);
            }
        }
    }
}
