/*
 * Fetches the current user over HTTP. The constructor builds a client through HttpClientGenerator,
 * starts a GET on account/user at once and keeps the pending task; GetResult awaits that task
 * later. A 200 body is deserialized into the OAuth or Libcreact User type chosen by
 * configuration.Auth. Any other status becomes a RequestException carrying the body, or the reason
 * phrase when the body is empty.
 */
using Quanotra.Account.Libcreact;
using Quanotra.Account.Model;
using Quanotra.Bucket.HttpClient;
using Quanotra.Configuration.Model;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Account.Communication.RequestsOAuth
{
    internal class AccountGetter : IAccountValidator
    {
        public AccountGetter(IAccountManager accountManager, IConfiguration configuration, Uri uri, Guid machineId, CancellationToken ct)
        {
            this.configuration = configuration;
            var requestManager = new HttpClientGenerator();
            var httpClient = requestManager.GetHttpClient(machineId, accountManager, configuration);
            var url = new Uri($"{uri}account/user");
            // The request is already in flight when the constructor returns, and its cancellation
            // comes from the constructor's ct.
            this.response = httpClient.GetAsync(url, ct);
        }

        private readonly Task<HttpResponseMessage> response;

        private readonly IConfiguration configuration;

        public async Task<IUser> GetResult(CancellationToken ct)
        {
            var response = await this.response
                .ConfigureAwait(false);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var responseStr = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                // An Auth value matching neither case leaves the switch and reaches the throw
                // below, even on a 200.
                switch (configuration.Auth)
                {
                    case AuthType.OAuthV1:

                        return JsonConvert
                            .DeserializeObject<OAuth.User>(responseStr);

                    case AuthType.Libcreact:

                        return JsonConvert
                            .DeserializeObject<Libcreact.User>(responseStr);
                }
            }

            var str = await response.Content.ReadAsStringAsync();
            if (string.IsNullOrEmpty(str))
            {
                str = response.ReasonPhrase;
            }

            throw new RequestException(str, response.StatusCode);
        }
    }
}
