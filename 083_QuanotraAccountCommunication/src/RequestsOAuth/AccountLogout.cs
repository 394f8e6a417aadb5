/*
 * Sends the logout request over HTTP. The constructor starts a GET on account/logout right away,
 * and GetResult awaits it. It returns nothing on 200 and otherwise throws RequestException, with
 * the response body as the message or the reason phrase when the body is empty.
 */
using Quanotra.Account.Model;
using Quanotra.Bucket.HttpClient;
using Quanotra.Configuration.Model;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Account.Communication.RequestsOAuth
{
    internal class AccountLogout : IAccount
    {
        public AccountLogout(IAccountManager accountManager, IConfiguration configuration, Uri uri, Guid machineId, CancellationToken ct)
        {
            var requestManager = new HttpClientGenerator();
            var httpClient = requestManager.GetHttpClient(machineId, accountManager, configuration);
            var url = new Uri($"{uri}account/logout");
            // Started eagerly, so logout is sent even if GetResult is never awaited.
            this.response = httpClient.GetAsync(url, ct);
        }

        private readonly Task<HttpResponseMessage> response;

        public async Task GetResult(CancellationToken ct)
        {
            var response = await this.response
                .ConfigureAwait(false);

            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                var str = await response.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(str))
                {
                    str = response.ReasonPhrase;
                }

                throw new RequestException(str, response.StatusCode);
            }
        }
    }
}
