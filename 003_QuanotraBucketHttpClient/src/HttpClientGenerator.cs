/*
 * Keeps one HttpClient, built with proxy use turned off, and on each GetHttpClient call rewrites
 * its default headers for a machine, account and configuration, then returns that same instance.
 * The headers from the latest call therefore apply to every later request sent through it.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Quanotra.Account.Libcreact;
using Quanotra.Account.Model;
using Quanotra.Account.OAuth;
using Quanotra.Account.OAuthV2;
using Quanotra.Configuration.Model;
using Newtonsoft.Json;
using IConfiguration = Quanotra.Configuration.Model.IConfiguration;
using Header = Quanotra.Account.OAuth.Header;

namespace Quanotra.Bucket.HttpClient
{
    public class HttpClientGenerator
    {
        public System.Net.Http.HttpClient client;
        public HttpClientGenerator()
        {
            var httpHandler = new HttpClientHandler()
            {
                UseProxy = false,
                Proxy = null,
            };
            client = new System.Net.Http.HttpClient(httpHandler);
        }

        public System.Net.Http.HttpClient GetHttpClient(Guid machineId, IAccountManager accountManager, IConfiguration configuration)
        {
            var serialized = configuration.Serialize();

            // Removing these first keeps repeated calls from stacking values, and drops any
            // headers for an auth type that the previous call used but this one does not.
            foreach (var name in new[] { "Authorization", "x-quanotra-sync-serverids", "x-quanotra-sync-refresh-token", "x-quanotra-sync-account", "x-quanotra-sync-access-token", "x-quanotra-sync-config", "x-quanotra-sync-machineid" })
                client.DefaultRequestHeaders.Remove(name);

            switch (configuration.Auth)
            {
                case AuthType.Libcreact:
                    // Each cast assumes GetHeaderValue returns the header type that matches
                    // configuration.Auth; any other type throws InvalidCastException. Auth values
                    // outside these three cases add no auth header.
                    var headerHASH = (Quanotra.Account.Libcreact.Header)accountManager.GetHeaderValue();
                    client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", headerHASH.Authentication);
                    break;
                case AuthType.OAuthV1:
                    var headerAUTH = (Header)accountManager.GetHeaderValue();

                    client.DefaultRequestHeaders.TryAddWithoutValidation("x-quanotra-sync-serverids", JsonConvert.SerializeObject(headerAUTH.ServerIds));
                    client.DefaultRequestHeaders.TryAddWithoutValidation("x-quanotra-sync-refresh-token", headerAUTH.RefreshToken);
                    client.DefaultRequestHeaders.TryAddWithoutValidation("x-quanotra-sync-account", headerAUTH.Credential);
                    client.DefaultRequestHeaders.TryAddWithoutValidation("x-quanotra-sync-access-token", headerAUTH.AccessToken);
                    break;
                case AuthType.OAuthV2:
                    var headerGAUTH = (Quanotra.Account.OAuthV2.Header)accountManager.GetHeaderValue();
                    client.DefaultRequestHeaders.TryAddWithoutValidation("x-quanotra-sync-access-token", headerGAUTH.AccessToken);
                    break;
            }

            // Add validates the header, unlike the TryAddWithoutValidation calls, and throws when
            // the value is rejected.
            client.DefaultRequestHeaders.Add("x-quanotra-sync-config", serialized);
            client.DefaultRequestHeaders.TryAddWithoutValidation("x-quanotra-sync-machineid", machineId.ToString());
            // HttpClient rejects a Timeout change once it has sent a request, so the value is
            // assigned only when it differs, which after the first call it no longer does.
            if (client.Timeout != TimeSpan.FromSeconds(30000))
                client.Timeout = TimeSpan.FromSeconds(30000);

            return client;
        }
    }
}
