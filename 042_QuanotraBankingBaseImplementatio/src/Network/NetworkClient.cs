/*
 * Sends GET and JSON PUT requests through HttpClientSender first, using RestSharpSender to
 * double-check failures and, when failures persist, as a fallback. Both senders get the request's
 * timeout, or 5000 ms when none is given. The fallback timestamps are shared state guarded by
 * FallbackLock. A run of HttpClient errors or status mismatches lasting over 30 seconds switches
 * requests to RestSharp, and after a waiting period that doubles from 5 up to 40 minutes the
 * client tries HttpClient again. Configure can pin the fallback. Errors either propagate or come
 * back as ExpectationFailed, depending on the caller's flag.
 */
using Quanotra.Banking.Base.Crypto;
using Quanotra.Banking.Base.Extensions;
using Quanotra.Banking.Base.Json;
using Quanotra.Banking.Base.Network;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Banking.Base.Implementation.Network
{
    internal class NetworkClient : INetworkClient
    {
        private NetworkSender RestSharpSender;
        private NetworkSender HttpClientSender;

        /// <summary>
        /// All times are milliseconds: 30000 is 30 seconds, 300000 is 5 minutes and 2400000 is 40
        /// minutes.
        /// </summary>
        private static int MaxTimeBeforeUseFallback = 30000;
        private static int MinTimeBeforeReuseDefault = 300000;
        private static int MaxTimeBeforeReuseDefault = 2400000;
        private static int DefaultTimeout = 5000;

        /// <summary>
        /// UseFallback picks the sender. UseFallbackConfigured marks a switch made by Configure,
        /// which blocks the automatic return to HttpClient.
        /// </summary>
        private bool UseFallback;
        private bool UseFallbackConfigured;
        /// <summary>
        /// Holds the time of the first fallback success in the current streak of HttpClient
        /// problems, or null while no streak is running.
        /// </summary>
        private DateTime? FirstTimeFallbackSuccess;
        /// <summary>
        /// Holds the time the client switched to RestSharp; TryReuseDefaultSender measures the
        /// waiting period from here.
        /// </summary>
        private DateTime? FirstTimeFallbackUse;
        /// <summary>
        /// Holds the waiting period before retrying HttpClient. It starts at
        /// MinTimeBeforeReuseDefault and doubles after each retry.
        /// </summary>
        private int CurrentTimeBeforeReuseDefault;
        private readonly object FallbackLock;

        public NetworkClient()
        {
            this.RestSharpSender = new RestSharpSender();
            this.HttpClientSender = new HttpClientSender();
            this.FallbackLock = new object();
            this.UseFallback = false;
            this.UseFallbackConfigured = false;
            this.CurrentTimeBeforeReuseDefault = MinTimeBeforeReuseDefault;
            this.ResetFallbackValues();
        }

        public async Task<Tuple<HttpStatusCode, string>> SendJsonAsync(string url, object content, CancellationToken token, int timeout = -1, bool blocking = false, ISecurityInfo securityInfo = null)
        {
            // JSON requests always use PUT, and the blocking argument is passed on as the
            // throwErrors flag.
            var request = new NetworkRequest(url, NetworkMethod.PUT, content, ContentType.Json, securityInfo, timeout, token);
            return await this.SendRequestAsync(request, blocking);
        }

        public async Task<Tuple<HttpStatusCode, string>> SendGetRequestAsync(string url, CancellationToken token, int timeout = -1, bool throwErrors = false)
        {
            var request = new NetworkRequest(url, NetworkMethod.GET, null, ContentType.None, null, timeout, token);
            return await this.SendRequestAsync(request, throwErrors);
        }

        private async Task<Tuple<HttpStatusCode, string>> SendRequestAsync(NetworkRequest request, bool throwErrors)
        {
            try
            {
                if (!this.UseFallback)
                {
                    Tuple<HttpStatusCode, string> res;
                    try
                    {
                        // A request without a positive timeout gets DefaultTimeout (5000 ms). The
                        // same substitution is repeated for every sender call below.
                        res = await this.HttpClientSender.SendRequestAsync(request.WithTimeout(request.Timeout > 0 ? request.Timeout : DefaultTimeout));
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            // When HttpClient throws, the same request is retried with RestSharp.
                            // A success counts toward the switch to fallback, while a second
                            // failure ends the current streak and rethrows to the outer handler.
                            var fallbackRes = await this.RestSharpSender.SendRequestAsync(request.WithTimeout(request.Timeout > 0 ? request.Timeout : DefaultTimeout));
                            this.TryUseFallbackStrategy(() => ex.LogCrash("HttpClient sender crashed, switched to fallback sender (Restsharp)"));
                            return fallbackRes;
                        }
                        catch (Exception)
                        {
                            this.ResetFallbackValues();
                            throw;
                        }
                    }
                        
                    // Any status other than 200 is checked against RestSharp. Matching codes end
                    // the streak and return HttpClient's answer, while differing codes count
                    // toward the fallback and return RestSharp's answer. An exception from
                    // RestSharp here goes straight to the outer handler.
                    if (res.Item1 != HttpStatusCode.OK)
                    {
                        var res2 = await this.RestSharpSender.SendRequestAsync(request.WithTimeout(request.Timeout > 0 ? request.Timeout : DefaultTimeout));

                        if (res.Item1 == res2.Item1)
                        {
                            this.ResetFallbackValues();
                            return res;
                        }

                        this.TryUseFallbackStrategy(() => "HttpClient and fallback (Restsharp) senders received different status codes: ({0}, {1}), ({2}, {3}). Switched to fallback sender".LogGlobal(res.Item1, res.Item2, res2.Item1, res2.Item2));

                        return res2;
                    }

                    if (this.FirstTimeFallbackSuccess != null)
                    {
                        //Means previous request failed but this request worked
                        this.ResetFallbackValues();
                    }

                    return res;
                        
                }
                else
                {
                    // In fallback mode only RestSharp is used. Each request also checks whether
                    // the waiting period has passed, so that the next one can try HttpClient
                    // again.
                    var ret = await this.RestSharpSender.SendRequestAsync(request.WithTimeout(request.Timeout > 0 ? request.Timeout : DefaultTimeout));

                    if (!this.UseFallbackConfigured)
                        this.TryReuseDefaultSender();

                    return ret;
                }
            }
            catch (Exception ex)
            {
                if (throwErrors)
                    throw;
                // With throwErrors false, any failure becomes a response with ExpectationFailed
                // (417) and the full exception message as its body.
                return new Tuple<HttpStatusCode, string>(HttpStatusCode.ExpectationFailed, ex.GetFullMessage());
            }
        }

        public void Configure(
            Func<string, bool?> configurationGetBoolFunc,
            Func<string, string> configurationGetStringFunc,
            Func<string, object> configurationGetFunc)
        {
            // Only a true setting switches the fallback on, and nothing in this method switches it
            // off.
            if (configurationGetBoolFunc("NetworkClientUseFallbackStrategy").ToValue())
            {
                "Switched to fallback sender (Restsharp) because of configuration".LogGlobal();

                this.UseFallback = true;
                this.UseFallbackConfigured = true;
            }
        }

        private void ResetFallbackValues()
        {
            lock (this.FallbackLock)
            {
                FirstTimeFallbackSuccess = null;
                FirstTimeFallbackUse = null;
            }
        }

        /// <summary>
        /// The first call of a streak only records the time. A later call more than 30 seconds
        /// after that performs the switch; for example, failures at 0 s, 10 s and 31 s switch on
        /// the third call. The switch logs once, clears the streak and starts the waiting clock for
        /// TryReuseDefaultSender.
        /// </summary>
        private void TryUseFallbackStrategy(Action logUseFallbackFunc)
        {
            lock (this.FallbackLock)
            {
                if (this.FirstTimeFallbackSuccess == null)
                {
                    this.FirstTimeFallbackSuccess = DateTime.Now;
                }

                if (DateTime.Now - this.FirstTimeFallbackSuccess > TimeSpan.FromMilliseconds(MaxTimeBeforeUseFallback))
                {
                    logUseFallbackFunc();
                    this.UseFallback = true; // Use sender restsharp
                    this.FirstTimeFallbackSuccess = null;
                    this.FirstTimeFallbackUse = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Once the waiting period has passed since the switch, the next request goes back to
        /// HttpClient. The period then doubles while it is below the maximum, from 300000 to
        /// 600000, 1200000 and 2400000 ms, and after that it stays at 40 minutes.
        /// </summary>
        private void TryReuseDefaultSender()
        {
            lock (this.FallbackLock)
            {
                if (this.FirstTimeFallbackUse != null && DateTime.Now - this.FirstTimeFallbackUse > TimeSpan.FromMilliseconds(CurrentTimeBeforeReuseDefault))
                {
                    $"Trying to reuse default (HttpClient) sender".LogGlobal();
                    this.UseFallback = false;
                    this.FirstTimeFallbackSuccess = null;
                    this.FirstTimeFallbackUse = null;
                    if (this.CurrentTimeBeforeReuseDefault < MaxTimeBeforeReuseDefault)
                        this.CurrentTimeBeforeReuseDefault *= 2;
                }
            }
        }
    }
}
