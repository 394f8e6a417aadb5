/*
 * Downloads one bucket item into a caller-supplied output stream. The constructor starts the GET
 * at once. GetResult awaits it, copies the body into the output, then reads the item's name and
 * sequence from response headers. A 404 comes back as a FileNotFound result. Every other failure
 * status, and any failure while awaiting, is raised as a RequestException.
 */
using Quanotra.Account.Model;
using Quanotra.Bucket.HttpClient;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelClient.Results;
using Quanotra.Bucket.ModelCommon.Results;
using Quanotra.Configuration.Model;
using Quanotra.Utility.IO.Model.Adapters;
using Quanotra.Utility.IO.Model.FileSystem;
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Bucket.BucketStore.Requests
{
    sealed class BucketDownloader : IBucketDownloader
    {
        private readonly Task<HttpResponseMessage> response;
        private readonly IOutputStream output;

        public BucketDownloader(IAccountManager accountManager, IConfiguration configuration, Uri uri, Guid machineId, String bucketId, String itemName, IOutputStream output, CancellationToken ct)
        {
            this.output = output;

            var client = new HttpClientGenerator().GetHttpClient(machineId, accountManager, configuration);

            // The item name is escaped before it is appended, so names holding "/", "?" or "#" stay
            // within the last path segment.
            var htmlUrl = new Uri(uri + $"buckets/" + bucketId + "/items/" + Uri.EscapeDataString(itemName));
            // The request runs from this point on, whether or not GetResult is ever called.
            response = client.GetAsync(htmlUrl, ct);
        }

        public async Task<DownloadResult> GetResult(CancellationToken ct)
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

            if (response.StatusCode == HttpStatusCode.OK)
            {
                using (var stream = await response.Content.ReadAsStreamAsync())
                {
                    // The body is forwarded before the headers are checked. If the header reads
                    // below then throw, the output already holds the item's bytes.
                    await Adapter.Forward(stream, output, ct);
                }
                // Single throws if the header is missing or appears more than once. The parse
                // throws if the sequence is not a plain integer.
                var seq = response.Headers.GetValues("x-item-seq").Single();
                var name = response.Headers.GetValues("x-item-name").Single();
                long seqq = Int64.Parse(seq, NumberStyles.Integer, CultureInfo.InvariantCulture);

                return new DownloadResult(name, seqq, ResultCode.Success, "");
            } 

            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                var v = await response.Content.ReadAsStringAsync();
                if (String.IsNullOrEmpty(v))
                {
                    v = response.ReasonPhrase;
                }
                // A missing item does not throw. It returns placeholder name "no-name" and
                // sequence 0, with the server's text or the reason phrase as message.
                return new DownloadResult("no-name", 0, ResultCode.FileNotFound, v);
            } else
            {
                var z = await response.Content.ReadAsStringAsync();
                if (String.IsNullOrEmpty(z))
                {
                    z = response.ReasonPhrase;
                }
                throw new RequestException(z, response.StatusCode, true);
            }
            
        }
    }
}
