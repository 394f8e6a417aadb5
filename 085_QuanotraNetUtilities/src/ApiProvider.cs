/*
 * Supplies clients with service base URLs, certificate checks, JWT issuer signing keys and an HTTP
 * retry loop. Base URLs come either from one fixed root, with the service name and version
 * appended as path segments, or from per-service configuration entries. The constructor that ran
 * decides which. Signing keys live in an immutable dictionary keyed by issuer that is swapped
 * atomically on update. Retry jitter comes from one lock-guarded Random.
 */
#nullable disable

using System;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Microsoft.IdentityModel.Tokens;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Net;

#nullable enable

namespace Quanotra.Net.Utilities
{
    public sealed class ApiProvider : IApiProvider
    {
        public ApiProvider(string serverBaseUrl)
        {
            if (String.IsNullOrEmpty(serverBaseUrl))
            {
                throw new ArgumentNullException(nameof(serverBaseUrl));
            }
            if (serverBaseUrl[serverBaseUrl.Length - 1] != '/')
            {
                this.serverBase = new Uri($"{serverBaseUrl}/");
            }
            else
            {
                this.serverBase = new Uri(serverBaseUrl);
            }
            this.securityKeys = ImmutableDictionary<string, IssuerSecurityKey>.Empty;
        }

        /// <summary>
        /// Leaves serverBase null, so GetServerBaseUrl reads configuration on every call.
        /// </summary>
        public ApiProvider(IConfiguration configuration)
        {
            ArgumentNullException.ThrowIfNull(configuration);
            this.configuration = configuration;
            this.securityKeys = ImmutableDictionary<string, IssuerSecurityKey>.Empty;
        }

        public Uri GetServerBaseUrl(string serviceName, string version)
        {
            ArgumentNullException.ThrowIfNull(serviceName);
            ArgumentNullException.ThrowIfNull(version);

            // Service names must be non-empty and contain only ASCII lowercase letters. Versions
            // must start with 'v' and have at least one more character, such as "v1".
            if (serviceName.Length == 0 || serviceName.Any(x => x < 'a' || x > 'z'))
            {
                throw new ArgumentException($"Service name '{serviceName}' is malformed", nameof(serviceName));
            }
            if (version.Length < 2 || version[0] != 'v')
            {
                throw new ArgumentException($"Version '{version}' is malformed", nameof(version));
            }

            if (this.serverBase != null)
            {
                return new Uri($"{this.serverBase.AbsoluteUri}{serviceName}/{version}/");
            }
            else if (this.configuration != null)
            {
                var key = $"services:{serviceName}:url-{version}";
                var keyDefault = $"services:{serviceName}:url";

                // For orders and v1, services:orders:url-v1 is tried first and services:orders:url
                // second. The fallback applies only when the versioned key is null; a versioned
                // key set to an empty string is kept and leads to the exception below.
                var serviceUrl = this.configuration[key] ?? this.configuration[keyDefault];
                if (String.IsNullOrEmpty(serviceUrl))
                {
                    throw new InvalidOperationException($"Configuration {keyDefault} is undefined");
                }
                else if (serviceUrl[^1] == '/')
                {
                    return new Uri(serviceUrl);
                }
                else
                {
                    return new Uri($"{serviceUrl}/");
                }
            }
            else
            {
                throw new InvalidOperationException($"API provider has not been properly initialized");
            }
        }

        /// <summary>
        /// These getters return delegates over static checks that accept a certificate only when
        /// there are no SSL policy errors.
        /// </summary>
        public RemoteCertificateValidationCallback RemoteCertificateValidationCallback
        {
            get
            {
                return ValidateRemoteCertificate1;
            }
        }

        public Func<HttpRequestMessage, X509Certificate2, X509Chain, SslPolicyErrors, bool>? ServerCertificateValidationCallback
        {
            get
            {
                return ValidateRemoteCertificate2;
            }
        }

        public IssuerSigningKeyResolver IssuerSigningKeyResolverCallback
        {
            get
            {
                return ResolveIssuerSigningKey;
            }   // return the function (delegate)
        }

        /// <summary>
        /// Keeps one entry per issuer, and a new key for an existing issuer replaces the old one.
        /// ImmutableInterlocked swaps the whole dictionary atomically, so concurrent adds don't
        /// lose updates.
        /// </summary>
        public void AddOrUpdateSecurityKey(string issuer, SecurityKey key)
        {
            ImmutableInterlocked.AddOrUpdate(ref this.securityKeys, issuer, _ => new IssuerSecurityKey(issuer, key), (_, _) => new IssuerSecurityKey(issuer, key));
        }

        /// <summary>
        /// The dictionary snapshot is taken when this runs, while the filtering is deferred until
        /// the caller enumerates. Key ids are compared with ordinal string equality.
        /// </summary>
        private IEnumerable<SecurityKey> ResolveIssuerSigningKey(string token, SecurityToken securityToken, string? kid, TokenValidationParameters parameters)
        {
            ArgumentNullException.ThrowIfNull(token);
            ArgumentNullException.ThrowIfNull(securityToken);

            // Without a key id, every key registered for the token's issuer is offered. With a key
            // id, keys of the token's issuer are matched by id.
            if (String.IsNullOrEmpty(kid))
            {
                var issuer = securityToken.Issuer;
                return this.securityKeys.Values.Where(x => x.Issuer == issuer).Select(x => x.Key);
            }
            else
            {
                return this.securityKeys.Values.Where(x => x.Issuer == securityToken.Issuer).Select(x => x.Key).Where(x => x.KeyId == kid);
            }
        }

        /// <summary>
        /// Calls func up to maxAttemptCount (3) times and returns a success response at once.
        /// Statuses 400, 401 and 404 are returned without a retry. Other statuses and
        /// HttpRequestException are retried until attempts run out; then the last response is
        /// returned or the exception is rethrown. Other exceptions propagate immediately.
        /// </summary>
        public async Task<HttpResponseMessage> RetryPolicy(Func<int, CancellationToken, Task<HttpResponseMessage>> func, CancellationToken ct)
        {
            if (func == null)
            {
                throw new ArgumentNullException(nameof(func));
            }

            var maxAttemptCount = this.maxAttemptCount;
            var attempt = 0;
            while (true)
            {
                try
                {
                    var response = await func(attempt, ct).ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        return response;
                    }
                    const int badRequest = (int)HttpStatusCode.BadRequest;
                    const int unauthorized = (int)HttpStatusCode.Unauthorized;
                    const int notFound = (int)HttpStatusCode.NotFound;
                    var codeOk = (int)response.StatusCode == badRequest || (int)response.StatusCode == unauthorized || (int)response.StatusCode == notFound;
                    if (codeOk || ++attempt >= maxAttemptCount)
                    {
                        return response;
                    }
                }
                catch (HttpRequestException)
                {
                    if (++attempt >= maxAttemptCount)
                    {
                        throw;
                    }
                }

                int delay;
                lock (this.random)
                {
                    // After the first failure attempt is 1, so the wait is 40 ms plus 0 to 49 ms
                    // of jitter; after the second it is 80 ms plus jitter. The lock exists because
                    // Random is not thread-safe and concurrent retries share it.
                    delay = this.retryWaitIncrement * attempt + this.random.Next(0, this.retryJitter);
                }
                await Task.Delay(delay, ct).ConfigureAwait(false);
            }
        }

        public static bool ValidateRemoteCertificate1(object sender, X509Certificate? cert, X509Chain? chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        public static bool ValidateRemoteCertificate2(object sender, X509Certificate2 certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        private readonly Random random = new Random();
        private ImmutableDictionary<string, IssuerSecurityKey> securityKeys;
        private readonly IConfiguration? configuration;
        private readonly Uri? serverBase;
        /// <summary>
        /// Total attempts, milliseconds added per failed attempt, and the exclusive upper bound of
        /// the random extra milliseconds.
        /// </summary>
        private readonly int maxAttemptCount = 3;
        private readonly int retryWaitIncrement = 40;
        private readonly int retryJitter = 50;
    }
}
