/*
 * Replaces a bucket's description with one HTTP PUT, started in the constructor. GetResult awaits
 * the response and returns the description as the server echoes it back. Failures are raised as
 * RequestException, following the same pattern as the other request classes.
 */
using Quanotra.Account.Model;
using Quanotra.Bucket.HttpClient;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelCommon;
using Quanotra.Configuration.Model;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Bucket.BucketStore.Requests
{
    class BucketUpdator : IBucketUpdater
    {
        private readonly Task<HttpResponseMessage> response;

        public BucketUpdator(IAccountManager accountManager, IConfiguration configuration, Uri uri, Guid machineId, String bucketId, BucketDescription description, CancellationToken ct)
        {
            var client = new HttpClientGenerator().GetHttpClient(machineId, accountManager, configuration);

            string jsonString = JsonConvert.SerializeObject(description);
            var content = new StringContent(jsonString, Encoding.UTF8, "application/json");

            // The PUT targets the bucket's own address, unlike BucketCreator, which targets the
            // collection.
            var htmlUrl = new Uri(uri + $"buckets/" + bucketId);
            response = client.PutAsync(htmlUrl, content, ct);
        }

        public async Task<BucketDescription> GetResult(CancellationToken ct)
        {
            HttpResponseMessage response;
            try
            {
                response = await this.response;
            }
            catch (Exception exception)
            {
                throw new RequestException(exception.Message, HttpStatusCode.ServiceUnavailable, false);
            }

            // Any 2xx status counts as success here, where most other requests accept only OK. A
            // 2xx with an empty body deserializes to null.
            if (response.IsSuccessStatusCode)
            {
                var serialized = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var descr = JsonConvert.DeserializeObject<BucketDescription>(serialized);
                return descr;
            }
            else
            {
                string v = await response.Content.ReadAsStringAsync();
                if (String.IsNullOrEmpty(v))
                {
                    v = response.ReasonPhrase;
                }
                throw new RequestException(v, response.StatusCode, true);
            }
        }
    }
}
