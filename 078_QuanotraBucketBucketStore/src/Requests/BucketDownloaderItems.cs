/*
 * Fetches several items of a bucket in one multipart response. Items are filtered by prefix and by
 * three numeric query bounds. Each part becomes a stream keyed by its prefix and name headers. The
 * bucket's current sequence is read from the "x-bucket-seq" response header.
 */
using Quanotra.Account.Model;
using Quanotra.Bucket.HttpClient;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelClient.Results;
using Quanotra.Configuration.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Bucket.BucketStore.Requests
{
    sealed class BucketDownloaderItems : IBucketDownloaderItems
    {
        private readonly Task<HttpResponseMessage> response;

        public BucketDownloaderItems(IAccountManager accountManager, IConfiguration configuration, Uri uri, Guid machineId, String bucketId, String prefix, long before, long after, long without, CancellationToken ct)
        {
            var client = new HttpClientGenerator().GetHttpClient(machineId, accountManager, configuration);

            // The parts are joined as text. For example, prefix "p" with after 5, before 10 and
            // without 0 yields "buckets/{id}/multiItems/p?after=5&before=10&without=0". The prefix
            // is appended as given, without escaping.
            var htmlUrl = new Uri(uri+$"buckets/" + bucketId + "/multiItems/" + prefix + "?after="+ after + "&before=" + before + "&without=" + without);
            response = client.GetAsync(htmlUrl, ct);
        }

        public async Task<DownloadItemsResult> GetResult(CancellationToken ct)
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
                var streams = new Dictionary<ItemNameDecomposed, Stream>();

                // An OK response that is not multipart still succeeds, but with an empty
                // dictionary and only the sequence.
                if (response.Content.IsMimeMultipartContent())
                {
                    var streamProvider = await response.Content.ReadAsMultipartAsync();

                    foreach (var httpContent in streamProvider.Contents) {
                        var itemName = httpContent.Headers.GetValues("x-item-name").FirstOrDefault();
                        var prefix = httpContent.Headers.GetValues("x-item-prefix").FirstOrDefault();

                        var filename = itemName;
                        var contentStream = await httpContent.ReadAsStreamAsync(); // You just get Stream object
                        ItemNameDecomposed itemNameDecomposed = new ItemNameDecomposed(prefix, filename);
                        // Assigning by indexer means a repeated key keeps the last part's stream
                        // instead of throwing.
                        streams[itemNameDecomposed] = contentStream;
                    }
                }
                // Single throws if the sequence header is missing or repeated, and Convert throws
                // if it is not numeric.
                var last = Convert.ToInt64(response.Headers.GetValues("x-bucket-seq").Single());
                // The part streams are returned open. Reading and disposing them falls to the
                // caller.
                return new DownloadItemsResult(streams, last);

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
