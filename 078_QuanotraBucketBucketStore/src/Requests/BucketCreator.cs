/*
 * Creates a bucket with one HTTP PUT, sent as soon as the object is constructed. GetResult later
 * awaits it and maps the response either to a CreationResult or to a RequestException.
 */
using Quanotra.Account.Model;
using Quanotra.Bucket.HttpClient;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelCommon;
using Quanotra.Bucket.ModelCommon.Results;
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
    class BucketCreator : IBucketCreator
    {
        private readonly Task<HttpResponseMessage> response;
        private readonly BucketDescription description;
        public BucketCreator(IAccountManager accountManager, IConfiguration configuration, Uri uri, Guid machineId, BucketDescription description, CancellationToken ct)
        {
            this.description = description;
            var client = new HttpClientGenerator().GetHttpClient(machineId, accountManager, configuration);
            string jsonString = JsonConvert.SerializeObject(this.description);
            var content = new StringContent(jsonString, Encoding.UTF8, "application/json");
            // The description goes to the bucket collection itself, not to an id-specific address,
            // because the bucket has no id yet.
            var url = new Uri(uri + $"buckets/");
            response = client.PutAsync(url, content, ct);
        }

        public async Task<CreationResult> GetResult(CancellationToken ct)
        {
            HttpResponseMessage response;
            try
            {
                response = await this.response.ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // Any failure while awaiting the response is reported as ServiceUnavailable with
                // false. This includes transport errors and cancellation through the constructor's
                // token.
                throw new RequestException(exception.Message, HttpStatusCode.ServiceUnavailable, false);
            }

            if (response.StatusCode == HttpStatusCode.OK)
            {
                var serialized = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // The OK body is a JSON string literal, so it is deserialized to String. That
                // string is paired with the sent description.
                var serial = JsonConvert.DeserializeObject<String>(serialized);
                return new CreationResult(this.description, serial);
            }

            string info = await response.Content.ReadAsStringAsync();
            if (String.IsNullOrEmpty(info))
            {
                info = response.ReasonPhrase;
            }
            // For other statuses, the response body becomes the message, or the reason phrase if
            // the body is empty.
            throw new RequestException(info, response.StatusCode, true);
        }
    }
}
