/*
 * Performs the login call over HTTP. The constructor creates a client through HttpClientGenerator
 * with the machine id and account manager, immediately starts a GET on the account/ path under the
 * given root, and stores the pending task. GetResult awaits that task and, on 200, deserializes
 * the body as the User type matching configuration.Auth. Otherwise it throws RequestException with
 * the body text or, if that is empty, the reason phrase.
 */
using Quanotra.Account.Libcreact;
using Quanotra.Account.Model;
using Quanotra.Account.OAuth;
using Quanotra.Bucket.HttpClient;
using Quanotra.Configuration.Model;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Account.Communication.RequestsOAuth
{
    internal class AccountLogin : IAccountValidator
    {
        public AccountLogin(IAccountManager accountManager, IConfiguration configuration, Uri uri, Guid machineId, CancellationToken ct)
        {
            this.configuration = configuration;
            var requestManager = new HttpClientGenerator();
            var httpClient = requestManager.GetHttpClient(machineId, accountManager, configuration);
            // Joined as a string, so the root must end in a slash: a root ending in sync/v1/ gives
            // sync/v1/account/.
            var url = new Uri($"{uri}account/");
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

                // Other Auth values fall out of the switch into the throw, even when the status is
                // 200.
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
