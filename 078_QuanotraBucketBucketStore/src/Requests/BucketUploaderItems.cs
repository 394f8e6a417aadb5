/*
 * Uploads several items in one multipart/form-data PUT under a prefix. Each dictionary value is a
 * ContentCreator whose push content becomes one part, named by its key. The constructor starts the
 * request. GetResult returns the bucket description from an OK response, or raises a
 * RequestException.
 */
using Quanotra.Account.Model;
using Quanotra.Bucket.HttpClient;
using Quanotra.Bucket.ModelClient;
using Quanotra.Bucket.ModelCommon;
using Quanotra.Configuration.Model;
using Quanotra.Utility.IO.Model.FileSystem;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Quanotra.Bucket.BucketStore.Requests
{
    public class BucketUploaderItems : IBucketUpdater
    {
        private readonly Task<HttpResponseMessage> response;

        public BucketUploaderItems(IAccountManager accountManager, IConfiguration configuration, Uri uri, Guid machineId, String bucketId, String prefix, Dictionary<String, IOutputStream> contents, CancellationToken ct)
        {
            var client = new HttpClientGenerator().GetHttpClient(machineId, accountManager, configuration);

            var content = new MultipartFormDataContent();
            foreach (var kv in contents)
            {
                // Every value must be a ContentCreator. Any other IOutputStream becomes null here,
                // and adding it fails.
                var contentCreator = (kv.Value as ContentCreator).Content;
                // A null key would give the part no name, so it is sent with an empty name
                // instead.
                string filename = kv.Key??"";
                content.Add(contentCreator, filename);
            }

            Uri url = new Uri(uri + $"buckets/" + bucketId + "/multiItems/" + prefix);
            // Each part's body is pulled from its ContentCreator while this request sends. Parts
            // whose creators are never closed keep the body from finishing.
            response = client.PutAsync(url, content, ct);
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

            if (response.StatusCode == HttpStatusCode.OK)
            {
                var serialized = response.Content.ReadAsStringAsync();
                BucketDescription description = JsonConvert.DeserializeObject<BucketDescription>(await serialized);
                return description;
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
